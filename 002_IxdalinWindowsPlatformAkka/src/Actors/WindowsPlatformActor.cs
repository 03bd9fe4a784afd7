/*
 * Routes platform-information queries to short-lived worker actors and relays their answers back.
 * Each Map* query is keyed by its RequesterId. The handler picks a worker name from the query
 * type, asks the factory for a new child worker, records who asked together with that worker, and
 * forwards the query. When the matching Mapped* reply arrives, the stored requester receives it,
 * the worker is stopped and the record is dropped. After construction, the dictionary is touched
 * only from message handlers, so the actor's one-message-at-a-time processing keeps it consistent.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;

namespace Ixdalin.WindowsPlatform.Akka.Actors;

public class WindowsPlatformActor : ReceiveActor
{
    /// <summary>
    /// Passed to Logging as the source name for this actor's log entries.
    /// </summary>
    public const string Name = "PlatformInfo";

    private readonly ILogging                                      _log;
    private readonly IWindowsPlatformActorFactory                  _actorFactory;
    /// <summary>
    /// Pending operations keyed by RequesterId, with one entry per requester whatever the query
    /// type, so a requester can have at most one query in flight here.
    /// </summary>
    private          IDictionary<Guid, WindowsPlatformActor.InvolvedActors> _mapOperations;

    public WindowsPlatformActor(IWindowsPlatformActorFactory actorFactory)
    {
        _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
        _log          = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mapOperations        = new Dictionary<Guid, InvolvedActors>();
        // Installs the Ready handlers; the actor has no other behavior, so every message it
        // accepts is registered there.
        Become(Ready);
    }

    public static Props CreateProps(IWindowsPlatformActorFactory actorFactory)
        => Props.Create<WindowsPlatformActor>(actorFactory);

    /// <summary>
    /// A message with no matching Receive is only logged at Debug with its type name.
    /// base.Unhandled is not called, so it is not published as UnhandledMessage on the event
    /// stream.
    /// </summary>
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

    private void Ready()
    {
        // Each query type is logged and passed to HandleMapInfo with its own type name, which
        // later selects the worker kind; each Mapped* reply goes to HandleMappedInfo.
        Receive<MapHardwareInfo>(msg =>
                                 {
                                     string msgType = nameof(MapHardwareInfo);
                                     _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                     HandleMapInfo(msg.RequesterId, msgType, msg);
                                 });


        Receive<MappedHardwareInfo>(msg =>
                                    {
                                        _log.Info(msg: nameof(MappedHardwareInfo),
                                                  $"Requestor: {msg.RequesterId}");
                                        HandleMappedInfo(msg.RequesterId, msg);
                                    });


        Receive<MapHardwareDrivesInfo>(msg =>
                                       {
                                           string msgType = nameof(MapHardwareDrivesInfo);
                                           _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                           HandleMapInfo(msg.RequesterId, msgType, msg);
                                       });
                                       
        
        Receive<MappedHardwareDrivesInfo>(msg =>
                                          {
                                              _log.Info(msg: nameof(MappedHardwareDrivesInfo),
                                                        $"Requestor: {msg.RequesterId}");
                                              HandleMappedInfo(msg.RequesterId, msg);
                                          });
                                          
        

        Receive<MapNetworkInterfacesInfo>(msg =>
                                          {
                                              string msgType = nameof(MapNetworkInterfacesInfo);
                                              _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                              HandleMapInfo(msg.RequesterId, msgType, msg);
                                          });
        
        Receive<MappedNetworkInterfacesInfo>(msg =>
                                             {
                                                 _log.Info(msg: nameof(MappedNetworkInterfacesInfo),
                                                           $"Requestor: {msg.RequesterId}");
                                                 HandleMappedInfo(msg.RequesterId, msg);
                                             });

        Receive<MapOperationSystemInfo>(msg =>
                                        {
                                            string msgType = nameof(MapOperationSystemInfo);
                                            _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                            HandleMapInfo(msg.RequesterId, msgType, msg);
                                        });


        Receive<MappedOperationSystemInfo>(msg =>
                                           {
                                               _log.Info(msg: nameof(MappedOperationSystemInfo),
                                                         $"Requestor: {msg.RequesterId}");
                                               HandleMappedInfo(msg.RequesterId, msg);
                                           });

        Receive<MapSoftwareInfo>(msg =>
                                 {
                                     string msgType = nameof(MapSoftwareInfo);
                                     _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                     HandleMapInfo(msg.RequesterId, msgType, msg);
                                 });


        Receive<MappedSoftwareInfo>(msg =>
                                    {
                                        _log.Info(msg: nameof(MappedSoftwareInfo), $"Requestor: {msg.RequesterId}");
                                        HandleMappedInfo(msg.RequesterId, msg);
                                    });
        
        
        Receive<MapUpTimeInfo>(msg =>
                               {
                                   string msgType = nameof(MapUpTimeInfo);
                                   _log.Info(msgType, $"Requestor: {msg.RequesterId}");
                                   HandleMapInfo(msg.RequesterId, msgType, msg);
                               });


        Receive<MappedUpTimeInfo>(msg =>
                                  {
                                      _log.Info(msg: nameof(MappedUpTimeInfo), $"Requestor: {msg.RequesterId}");
                                      HandleMappedInfo(msg.RequesterId, msg);
                                  });
    }

    /// <summary>
    /// Starts one operation. For example, a MapUpTimeInfo from requester G with no pending entry
    /// maps to "WindowsMetricsActor". A child worker is created under this actor's context, and G
    /// is stored with the current Sender and that worker. The query is then told to the worker with
    /// this actor as its sender, so the reply comes back here.
    /// </summary>
    private void HandleMapInfo<T>(Guid requestor, string msgType, T msg)
    {
        // A second query from a requester whose earlier query is still unanswered is dropped
        // without a reply, even if it is of a different type.
        if (_mapOperations.ContainsKey(requestor))
        {
            return;
        }

        // An unrecognised type yields an empty name, which is still passed to the factory.
        string  actorName = GetProperActorName(msgType);
        IActorRef workerActor = _actorFactory.CreateActor(actorName, UntypedActor.Context);
        // Sender is captured here, while the query is being handled; inside HandleMappedInfo,
        // Sender is the worker instead.
        _mapOperations.Add(requestor, new InvolvedActors(Sender, workerActor));
        workerActor.Tell(msg);
    }

    /// <summary>
    /// Completes an operation, and replies whose RequesterId has no pending entry are ignored. The
    /// reply goes to the stored requester first, then the worker is stopped and the entry removed,
    /// which frees the requester to send another query.
    /// </summary>
    private void HandleMappedInfo<T>(Guid requestor, T msg)
    {
        if (_mapOperations.TryGetValue(requestor, out var involvedActors))
        {
            involvedActors.Requestor.Tell(msg);
            Context.Stop(involvedActors.Worker);
            _mapOperations.Remove(requestor);
        }
    }

    /// <summary>
    /// Hardware, drive and network queries share one worker name, OS and software queries use
    /// WindowsSoftwareActor.Name, and uptime uses a third; these strings are what the factory
    /// receives.
    /// </summary>
    private string GetProperActorName(string msgType)
    {
        return msgType switch
               {
                   nameof(MapHardwareInfo) => "WindowsHardwareActor",
                   nameof(MapHardwareDrivesInfo) => "WindowsHardwareActor",
                   nameof(MapNetworkInterfacesInfo) => "WindowsHardwareActor",
                   nameof(MapOperationSystemInfo) => WindowsSoftwareActor.Name,
                   nameof(MapSoftwareInfo) => WindowsSoftwareActor.Name,
                   nameof(MapUpTimeInfo) => "WindowsMetricsActor",
                   _ => string.Empty
               };
    }
    
    /// <summary>
    /// Pairs the original asker with the child worker serving it, so the reply can be routed back
    /// and the worker stopped.
    /// </summary>
    private record InvolvedActors(IActorRef Requestor, IActorRef Worker)
    {
    }
   
}
