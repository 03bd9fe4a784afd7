/*
 * Collects version information for one component in a two-step exchange with the sender. In Ready,
 * a CollectComponentInfo stores the component name, answers with MapComponentInfo and switches to
 * Mapping. In Mapping, the MappedComponentInfo reply is turned into a ComponentInfoCollected and
 * the actor returns to Ready. When the mapped result has no version, the actor blocks on an Ask to
 * a platform info actor and looks the stored component name up in its software list. A collect
 * request that arrives while in Mapping matches no handler and goes to Unhandled.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using InstallationDomain.Akka.DTO;
using InstallationDomain.Akka.Messages.Queries;

namespace InstallationDomain.Akka.Actors;
/// <summary>
/// Actor to get information of one component installed
/// </summary>
public class ComponentInfoActor : ReceiveActor
{
    public const string Name = "ComponentInfoActor";
    private readonly ILogging _log;
    /// <summary>
    /// Upper bound on the blocking Ask to the platform info actor; once it passes, the lookup is
    /// treated as an error.
    /// </summary>
    private readonly TimeSpan _timeout;
    /// <summary>
    /// Name remembered from the collect request so the Mapping state can look it up in the platform
    /// software list; overwritten by each new request.
    /// </summary>
    private string _componentName;
    /// <summary>
    /// Target of the software info query; set by the overload that takes it, otherwise resolved
    /// lazily on first use.
    /// </summary>
    private ICanTell _infoPlatformActor;

    public ComponentInfoActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _timeout = TimeSpan.FromSeconds(5);
        Become(Ready);
    }
    
    public ComponentInfoActor(ICanTell infoPlatformActor) : this()
    {
        _infoPlatformActor = infoPlatformActor;
    }

    public static Props CreateProps()
    {
        return global::Akka.Actor.Props.Create<ComponentInfoActor>();
    }
    public static Props CreateProps(ICanTell infoPlatformActor)
    {
        return global::Akka.Actor.Props.Create<ComponentInfoActor>(infoPlatformActor);
    }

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
        Receive<CollectComponentInfo>(msg => {
            _log.Info(nameof(CollectComponentInfo), $"Requestor: {msg.RequestorId}");
            // Become only swaps the handlers used for later messages, so setting the name after it
            // still happens before any MappedComponentInfo is handled.
            Become(Mapping);
            _componentName = msg.ComponentName;
            Sender.Tell(new MapComponentInfo(msg.RequestorId, msg.ComponentName));
        });
    }

    private void Mapping()
    {
        // Handlers are tried in order; a mapped result that is neither IsError nor IsOk matches
        // none and goes to Unhandled, leaving the actor in Mapping.
        Receive<MappedComponentInfo>(
            msg => msg.Info.IsError,
            msg => {
                _log.Warning(nameof(MappedComponentInfo), $"Requestor: {msg.RequestorId} - Error: {msg.Info.Error.Message}");
                var errorMsg = new ComponentInfoCollected(msg.RequestorId, msg.Info.Error);
                Sender.Tell(errorMsg);
                Become(Ready);
            });
        Receive<MappedComponentInfo>(
            msg => msg.Info.IsOk,
            msg => {
                _log.Info(nameof(MappedComponentInfo), $"Requestor: {msg.RequestorId} - Component: {msg.Info.Ok.Name}");
                // A non-blank version means the mapping already identified the component, so no
                // platform query is needed.
                if (!string.IsNullOrWhiteSpace(msg.Info.Ok.Version))
                {
                    _log.Info("Component Founded at beginning");
                    var okMsg = new ComponentInfoCollected(msg.RequestorId, msg.Info.Ok);
                    Sender.Tell(okMsg);
                    Become(Ready);
                } else
                {
                    // Blocks this actor until the platform replies or the five-second timeout
                    // turns into an error result.
                    var platformSoftwareInfo = GetPlatformSoftwareInfo();
                    if (platformSoftwareInfo.Info.IsError)
                    {
                        _log.Error("Error Getting Plataform Software Info.");
                        var trySoftOnlyMsg = new ComponentInfoCollected(msg.RequestorId, new Exception("Error Getting Plataform Software Info."));
                        Sender.Tell(trySoftOnlyMsg);
                        Become(Ready);
                    } else
                    {
                        // The lookup key is the name from the original request; when it is absent,
                        // the mapped component is returned as is, still without a version.
                        if (!platformSoftwareInfo.Info.Ok.Softwares.TryGetValue(_componentName, out var softwareInfo))
                        {
                            _log.Info("Component Not Found");
                            var notFoundMsg = new ComponentInfoCollected(msg.RequestorId, msg.Info.Ok);
                            Sender.Tell(notFoundMsg);
                            Become(Ready);
                        } else
                        {
                            _log.Info("Component Founded at end");
                            // Replaces the mapped result with the platform's entry, so a stored
                            // name found in Softwares yields that entry's Name and Version.
                            var trySoftOnlyMsg = new ComponentInfoCollected(msg.RequestorId, new DTO.ComponentElement(softwareInfo.Name, softwareInfo.Version));
                            Sender.Tell(trySoftOnlyMsg);
                            Become(Ready);
                        }
                    }
                }
            });
        
    }

    /// <summary>
    /// Init Platform Info Actor
    /// </summary>
    private void InitPlatformInfoActor()
    {
        // ActorSelection resolves the path when a message is sent, so a missing PlatformInfo actor
        // shows up as an Ask timeout rather than here.
        if (_infoPlatformActor == null)
        {
            _infoPlatformActor = Context
                .System
                .ActorSelection($"akka://{Context.System.Name}/user/PlatformInfo");
        }
    }

    /// <summary>
    /// Get Platform Software Information
    /// </summary>
    /// <returns>MappedSoftwareInfo</returns>
    private MappedSoftwareInfo GetPlatformSoftwareInfo()
    {
        InitPlatformInfoActor();
        // A platform that does not answer in time counts as an error, so the requester still
        // gets a reply.
        try
        {
            return _infoPlatformActor.Ask<MappedSoftwareInfo>(new MapSoftwareInfo(), _timeout).GetAwaiter().GetResult();
        }
        catch (AskTimeoutException ex)
        {
            return new MappedSoftwareInfo(Guid.Empty, ex);
        }
    }
}
