/*
 * Runs one service action against the operating system through the injected
 * IOperationalSystemService. It replies with ProcessedServiceAction carrying the request's
 * CorrelationId, ExecutionId and the resulting ServiceDetails, then stops. Failures are rethrown
 * as PlatformContextException so the supervisor handles them, and PreRestart forwards the original
 * message to the restarted instance.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.DTOs;
using Ixdalin.WindowsPlatform.Akka.Exceptions;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public sealed class SystemProcessor : ReceiveActor
{
    #region Properties

    public const string Name = "SystemProcessor";
    private readonly ILoggingAdapter _log;
    private readonly IOperationalSystemService _operationalSystemService;

    #endregion

    #region Builders

    public SystemProcessor(IOperationalSystemService operationalSystemService)
    {
        _log = Context.GetLogger();
        _operationalSystemService = operationalSystemService;

        Receive<ProcessServiceAction>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            try
            {
                var service = _operationalSystemService.ExecuteServiceAction((ServiceAction)msg);
                var result = new ProcessedServiceAction(msg.CorrelationId, msg.ExecutionId, service);

                Sender.Tell(result);
                Context.Stop(Self);
            }
            catch (Exception e)
            {
                // The wrapped exception keeps both IDs and the actor context; the error text is
                // "Error in execution" only when ReturnErrorOutput is set, otherwise null.
                throw new PlatformContextException(
                    msg.CorrelationId, msg.ExecutionId, Context,
                    e, msg.ReturnErrorOutput ? "Error in execution" : null
                );
            }
        });
    }

    public static Props CreateProps(IOperationalSystemService operationalSystemService)
    {
        return Props.Create(() => new SystemProcessor(operationalSystemService));
    }

    #endregion

    #region Routines

    protected override void PreRestart(Exception reason, object message)
    {
        base.PreRestart(reason, message);
        // Forwarding keeps the original sender, so the restarted instance retries the action and
        // answers the first caller.
        Self.Forward(message);
    }

    #endregion
}
