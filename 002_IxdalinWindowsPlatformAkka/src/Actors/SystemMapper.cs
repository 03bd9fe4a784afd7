/*
 * Answers read-only queries about the local Windows machine: system uptime, every installed
 * service, or one service by name. Each handler logs the message and builds a reply event carrying
 * the request's CorrelationId. It sends that reply to the sender and stops the actor, so one
 * instance serves one query. If a handler throws and the actor is restarted, PreRestart sends the
 * same event type carrying the exception instead, then stops the actor.
 */
using System.Runtime.Versioning;
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.DTOs;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class SystemMapper : ReceiveActor
{
    #region Properties

    public const string Name = "SystemMapper";
    private readonly ILoggingAdapter _log;

    #endregion

    #region Builders

    [SupportedOSPlatform("Windows")]
    public SystemMapper()
    {
        _log = Context.GetLogger();

        Receive<MapUpTimeInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Environment.TickCount64 counts milliseconds since boot, so 90000 becomes an uptime of
            // 00:01:30.
            var result = new MappedUpTimeInfo(msg.CorrelationId, TimeSpan.FromMilliseconds(Environment.TickCount64));

            Sender.Tell(result);
            Context.Stop(Self);
        });

        Receive<MapServicesInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // Each ServiceController is turned into ServiceDetails by an explicit cast, giving one
            // array entry per service the operating system returns.
            var services = System.ServiceProcess.ServiceController.GetServices().Select(
                selector =>
                    (ServiceDetails)selector
            ).ToArray();

            var result = new MappedServicesInfo(msg.CorrelationId, services);

            Sender.Tell(result);
            Context.Stop(Self);
        });

        Receive<MapServiceInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            // The ServiceController constructor only records the name, so a service that does not
            // exist shows up only when the conversion reads its properties.
            var service = (ServiceDetails)new System.ServiceProcess.ServiceController(msg.ServiceName);

            // A single service is answered in the same MappedServicesInfo shape as the full list,
            // as a one-element array.
            var result = new MappedServicesInfo(msg.CorrelationId, new[] { service });

            Sender.Tell(result);
            Context.Stop(Self);
        });
    }

    public static Props CreateProps()
    {
        return Props.Create(() => new SystemMapper());
    }

    #endregion

    #region Routines

    protected override void PreRestart(Exception cause, object message)
    {
        // The failed message picks the reply type so the caller gets the event it waits for, with
        // the exception in place of data; any other message type gets no reply.
        switch (message)
        {
            case MapUpTimeInfo locMsg:
                Sender.Tell(new MappedUpTimeInfo(locMsg.CorrelationId, cause));
                break;
            case MapServicesInfo locMsg:
                Sender.Tell(new MappedServicesInfo(locMsg.CorrelationId, cause));
                break;
            case MapServiceInfo locMsg:
                Sender.Tell(new MappedServicesInfo(locMsg.CorrelationId, cause));
                break;
        }

        // Stopping here means no restarted instance keeps running after the failure reply has been
        // sent.
        Context.Stop(Self);

        base.PreRestart(cause, message);
    }

    #endregion
}
