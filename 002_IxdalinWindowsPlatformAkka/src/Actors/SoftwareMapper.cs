/*
 * Answers one operating-system or software query per actor instance. Each handler logs the
 * request, calls the matching injected service, replies with an event carrying the request's
 * correlation id, and stops the actor. If a handler throws, PreRestart replies with the same event
 * type built from the exception and stops the actor. The requester therefore gets a reply with its
 * correlation id whether the service call succeeds or fails.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class SoftwareMapper : ReceiveActor
{
    public const string Name = $"{nameof(SoftwareMapper)}";
    private readonly ILoggingAdapter _log;
    private readonly IOperationalSystemService _operationalSystemService;
    private readonly ISoftwareService _softwareService;

    public SoftwareMapper(IOperationalSystemService operationalSystemService, ISoftwareService softwareService)
    {
        ArgumentNullException.ThrowIfNull(operationalSystemService);
        ArgumentNullException.ThrowIfNull(softwareService);

        _operationalSystemService = operationalSystemService;
        _softwareService = softwareService;
        _log = Logging.GetLogger(Context);
        // Both handlers follow the same sequence: log, fetch, reply, stop. Only the service method
        // and the wrapping event type differ.
        Receive<MapOperationSystemInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var data = _operationalSystemService.GetOperationalSystemInfo();
            var events = new MappedOperationSystemInfo(msg.CorrelationId, data);
            Sender.Tell(events);
            Context.Stop(Self);
        });
        Receive<MapSoftwareInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var data = _softwareService.GetSoftwaresInfo();
            var events = new MappedSoftwareInfo(msg.CorrelationId, data);
            Sender.Tell(events);
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// The failing message decides which error event is sent. A null or unmatched message produces
    /// no reply.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        switch (message)
        {
            case MapOperationSystemInfo osi:
                Sender.Tell(new MappedOperationSystemInfo(osi.CorrelationId, cause));
                break;
            case MapSoftwareInfo si:
                Sender.Tell(new MappedSoftwareInfo(si.CorrelationId, cause));
                break;
        }

        // The stop is requested before base.PreRestart, which stops children and runs PostStop.
        Context.Stop(Self);
        base.PreRestart(cause, message);
    }

    /// <summary>
    /// The services become constructor arguments of each new instance.
    /// </summary>
    public static Props CreateProps(IOperationalSystemService operationalSystemService, ISoftwareService softwareService)
        => Props.Create<SoftwareMapper>(operationalSystemService, softwareService);
}
