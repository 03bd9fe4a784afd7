/*
 * Answers operating-system and software queries by calling the injected services and replying to
 * the sender with the results, tagged with the query's RequesterId. Each service returns key/value
 * pairs whose values are cast to the DTO interface and wrapped in a details object. If handling
 * throws and the actor is restarted, PreRestart turns the failure into a reply of the matching
 * Mapped* type carrying the exception, so the asker still gets an answer.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class WindowsSoftwareActor : ReceiveActor
{
    public const string Name = "WindowsSoftwareActor";

    private readonly ILogging                _log;

    private readonly IOperationalSystemService _operationalSystemService;
    private readonly ISoftwareService          _softwareService;

    
    public WindowsSoftwareActor(IOperationalSystemService operationalSystemService,
                                ISoftwareService softwareService)
    {
        _operationalSystemService = operationalSystemService.ThrowIfNull(nameof(operationalSystemService));
        _softwareService          = softwareService.ThrowIfNull(nameof(softwareService));
        _log                      = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        Become(Ready);
    }

    public static Props CreateProps(IOperationalSystemService operationalSystemService,
                                    ISoftwareService          softwareService)
        => Props.Create<WindowsSoftwareActor>(operationalSystemService, softwareService);

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    /// <summary>
    /// Reports the failure to the current Sender first, then defers to the default restart
    /// handling.
    /// </summary>
    protected override void PreRestart(Exception cause, object message)
    {
        ReportException(cause, message, Sender);
        base.PreRestart(cause, message);
    }

    private void Ready()
    {
        
        // Each query is answered synchronously inside its handler, so a slow service call blocks
        // the next message to this actor.
        Receive<MapOperationSystemInfo>(msg =>
                                        {
                                            _log.Info(msg: nameof(MapOperationSystemInfo),
                                                      $"Requestor: {msg.RequesterId}");
                                            CollectOperationSystemInformation(msg);
                                        });

        Receive<MapSoftwareInfo>(msg =>
                                 {
                                     _log.Info(msg: nameof(MapSoftwareInfo), $"Requestor: {msg.RequesterId}");
                                     CollectSoftwareInformation(msg);
                                 });
    }
    
    private void CollectOperationSystemInformation(MapOperationSystemInfo msg)
    {
        // The service result is copied into a new dictionary. A value that does not implement
        // IOperationSystemDetails makes the cast throw InvalidCastException, which fails the
        // message just as a service error would.
        var operationalSystemsDetails = _operationalSystemService.GetOperationalSystemInfo();

        Sender.Tell(new MappedOperationSystemInfo(msg.RequesterId, new OperationSystemsDetails(operationalSystemsDetails.ToDictionary(x => x.Key, x => (IOperationSystemDetails)x.Value))));
    }
    
    private void CollectSoftwareInformation(MapSoftwareInfo msg)
    {
        // Same shape as the OS path, with values cast to ISoftwareDetails.
        var softwaresDetails = _softwareService.GetSoftwaresInfo();

        Sender.Tell(new MappedSoftwareInfo(msg.RequesterId, new SoftwaresDetails(softwaresDetails.ToDictionary(x => x.Key, x => (ISoftwareDetails)x.Value))));
    }
    
    /// <summary>
    /// The Sender parameter shadows the actor's Sender property. Only the two query types are
    /// reported, so any other failing message gets no reply.
    /// </summary>
    private void ReportException(Exception cause, object message, IActorRef Sender)
    {
        if (message is MapOperationSystemInfo mapOperationSystemInfo)
        {
            Sender.Tell(new MappedOperationSystemInfo(mapOperationSystemInfo.RequesterId, cause));
        } else if (message is MapSoftwareInfo mapSoftwareInfo)
        {
            Sender.Tell(new MappedSoftwareInfo(mapSoftwareInfo.RequesterId, cause));
        }
    }
}
