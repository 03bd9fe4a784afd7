/*
 * Builds the list of components installed on the host in a two-step exchange with the sender. In
 * Ready, a CollectComponentsInstalled is answered with MapComponentsInstalled and the actor moves
 * to Mapping. The MappedComponentsInstalled reply is merged with the software list from a platform
 * info actor and filtered by the configured options. The result is sent back as
 * ComponentsInstalledCollected and the actor returns to Ready. The platform query is a blocking
 * Ask bounded by five seconds, and a failed query falls back to the mapped components alone rather
 * than failing the request.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.Services.Contract;

namespace InstallationDomain.Akka.Actors; 

/// <summary>
/// Actor to get the components installed in the host
/// </summary>
public class ComponentsInstalledActor : ReceiveActor
{
    public const string Name = "ComponentsInstalledActor";
    private readonly ILogging _log;
    /// <summary>
    /// Passed unchanged to the service's filter step; this actor does not read it itself.
    /// </summary>
    private readonly ComponentsOptions _options;
    private readonly IComponentsInstalledService _componentsInstalledService;
    private readonly TimeSpan _timeout;
    /// <summary>
    /// Set by the three-argument constructor or resolved lazily by InitPlatformInfoActor before the
    /// first query.
    /// </summary>
    private ICanTell _infoPlatformActor;
    public ComponentsInstalledActor(ComponentsOptions options, IComponentsInstalledService componentsInstalledService)
    {
        _options = options.ThrowIfNull(nameof(options));
        _componentsInstalledService = componentsInstalledService.ThrowIfNull(nameof(componentsInstalledService));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _timeout = TimeSpan.FromSeconds(5);
        Become(Ready);
    }

    public ComponentsInstalledActor(ComponentsOptions options, IComponentsInstalledService componentsInstalledService, ICanTell infoPlatformActor) : this(options, componentsInstalledService)
    {
        _infoPlatformActor = infoPlatformActor;
    }

    public static Props CreateProps(ComponentsOptions options, IComponentsInstalledService componentsInstalledService)
    {
        return global::Akka.Actor.Props.Create<ComponentsInstalledActor>(options, componentsInstalledService);
    }
    
    public static Props CreateProps(ComponentsOptions options, IComponentsInstalledService componentsInstalledService, ICanTell infoPlatformActor)
    {
        return global::Akka.Actor.Props.Create<ComponentsInstalledActor>(options, componentsInstalledService, infoPlatformActor);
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
        Receive<CollectComponentsInstalled>(msg => {
            _log.Info(nameof(CollectComponentsInstalled), $"Requestor: {msg.RequestorId}");
            // After this switch, a second collect request arriving before the mapped reply goes to
            // Unhandled instead of starting another mapping.
            Become(Mapping);
            Sender.Tell(new MapComponentsInstalled(msg.RequestorId));
        });
    }

    private void Mapping()
    {
        Receive<MappedComponentsInstalled>(msg => {
            _log.Info(nameof(MappedComponentsInstalled), $"Requestor {msg.RequestorId} - Components Installed: {msg.Components.Count()}");
            // Blocks the actor until the platform answers or the timeout yields an error result.
            var platformSoftwareInfo = GetPlatformSoftwareInfo();
            IEnumerable<KeyValuePair<string, DTO.Interface.IComponentDetails>> mergedComponents;
            if (platformSoftwareInfo.Info.IsError)
            {
                _log.Error("Error Getting Plataform Software Info.");
                // Falling back to a copy of the mapped components keeps a reply going even without
                // platform data; filtering below still applies.
                mergedComponents = new Dictionary<string, DTO.Interface.IComponentDetails>(msg.Components);
            } else
            {
                // The service decides how mapped entries and platform software entries are
                // combined.
                mergedComponents = _componentsInstalledService.MergeComponents(msg.Components, platformSoftwareInfo.Info.Ok.Softwares);
            }
            var filteredComponents = _componentsInstalledService.FilterComponents(mergedComponents, _options);
            var notification = new ComponentsInstalledCollected(msg.RequestorId, filteredComponents);
            // Replies to the sender of the mapped message; when the cluster actor forwarded that
            // message, the cluster actor is the sender and receives this reply.
            Sender.Tell(notification);
            Become(Ready);
        });
        
    }

    /// <summary>
    /// Init Platform Info Actor
    /// </summary>
    private void InitPlatformInfoActor()
    {
        if (_infoPlatformActor == null)
        {
            // Path lookup under the local actor system's user guardian; an absent target surfaces
            // only as the Ask timeout.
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
