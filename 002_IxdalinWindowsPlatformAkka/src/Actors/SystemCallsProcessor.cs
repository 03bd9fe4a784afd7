/*
 * Runs one system call per actor instance: it gets a call service from the message for its own
 * context, sets the call, executes it, disposes the service, replies with the result and then
 * stops itself.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class SystemCallsProcessor : ReceiveActor
{
    #region Properties

    public const string Name = "SystemCallsProcessor";
    private readonly ILoggingAdapter _log;

    #endregion

    #region Builders

    public SystemCallsProcessor()
    {
        _log = Context.GetLogger();

        Receive<ProcessSystemCall>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            Messages.Events.ProcessedSystemCall result;
            using (var callService = msg.ContextService(Context).SetCall(msg))
            {
                result = callService.Execute();
            }

            Sender.Tell(result);
            // PoisonPill is queued behind any messages already in the mailbox, so those are
            // handled before the actor stops.
            Self.Tell(PoisonPill.Instance);
        });
    }

    public static Props CreateProps()
    {
        return Props.Create(() => new SystemCallsProcessor());
    }

    #endregion

    #region Routines

    protected override void PreRestart(Exception reason, object message)
    {
        base.PreRestart(reason, message);
        // Forward keeps the original sender, so the restarted instance runs the failed message
        // again and replies to the first caller.
        Self.Forward(message);
    }

    #endregion
}
