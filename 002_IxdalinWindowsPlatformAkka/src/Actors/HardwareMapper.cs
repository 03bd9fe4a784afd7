/*
 * Answers one hardware or network query per actor instance. Each handler logs the request, asks
 * the matching injected service for data, replies to the sender with an event carrying the
 * request's correlation id, and then stops the actor. If a handler throws and the actor is
 * restarted, PreRestart sends the same event type built from the exception instead. Either way,
 * the requester gets a reply tagged with its correlation id, and the actor stops.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.WindowsPlatform.Akka.Extensions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class HardwareMapper : ReceiveActor
{
    public const string Name = $"{nameof(HardwareMapper)}";
    private readonly ILoggingAdapter _log;
    private readonly IHardwareInfoService _hardwareInfoService;
    private readonly INetworkInfoService _networkInfoService;

    public HardwareMapper(IHardwareInfoService hardwareInfoService, INetworkInfoService networkInfoService)
    {
        ArgumentNullException.ThrowIfNull(networkInfoService);
        ArgumentNullException.ThrowIfNull(hardwareInfoService);

        _hardwareInfoService = hardwareInfoService;
        _networkInfoService = networkInfoService;
        _log = Logging.GetLogger(Context);
        // The three handlers differ only in which service method they call and which event type
        // wraps the result. Stopping right after the reply makes each instance single-use, which
        // matches Platform creating a new actor for every request.
        Receive<MapHardwareInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var data = _hardwareInfoService.GetHardwareInfo();
            var events = new MappedHardwareInfo(msg.CorrelationId, data);
            Sender.Tell(events);
            Context.Stop(Self);
        });
        Receive<MapHardwareDrivesInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var data = _hardwareInfoService.GetHardDriveInfos();
            var events = new MappedHardwareDrivesInfo(msg.CorrelationId, data);
            Sender.Tell(events);
            Context.Stop(Self);
        });
        Receive<MapNetworkInterfacesInfo>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            var data = _networkInfoService.GetNetworkInterfacesInfo();
            var events = new MappedNetworkInterfacesInfo(msg.CorrelationId, data);
            Sender.Tell(events);
            Context.Stop(Self);
        });
    }

    /// <summary>
    /// Akka passes the message that was being handled when the exception occurred. A null message,
    /// or one of any other type, matches no case and gets no reply. The sender still sees the
    /// failure as an event rather than a timeout.
    /// </summary>
    protected override void PreRestart(Exception cause, object? message)
    {
        switch (message)
        {
            case MapHardwareInfo hi:
                Sender.Tell(new MappedHardwareInfo(hi.CorrelationId, cause));
                break;
            case MapHardwareDrivesInfo hd:
                Sender.Tell(new MappedHardwareDrivesInfo(hd.CorrelationId, cause));
                break;
            case MapNetworkInterfacesInfo ni:
                Sender.Tell(new MappedNetworkInterfacesInfo(ni.CorrelationId, cause));
                break;
        }
        // The stop is requested before the base call, which in Akka stops children and runs
        // PostStop, so the restarted instance is not left waiting for more work.
        Context.Stop(Self);
        base.PreRestart(cause, message);
    }

    public static Props CreateProps(IHardwareInfoService hardwareInfoService, INetworkInfoService networkInfoService)
        => Props.Create<HardwareMapper>(hardwareInfoService, networkInfoService);
}
