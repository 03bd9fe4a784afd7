/*
 * Bridges installation-domain queries and Scoop messages over Akka distributed pub/sub. The actor
 * subscribes to four topics when it starts and unsubscribes when it stops. Requests for one
 * component's info, or for all installed components, are republished as Scoop commands. The Scoop
 * replies are converted into domain responses and published on the domain topics. Each message's
 * RequestorId is copied unchanged into the next one, so the original requester can match the
 * eventual response.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Akka.Util.Internal;
using Ixdalin.Foundation.Akka.LogHandler;
using InstallationDomain.Akka.Messages.Queries;
using InstallationDomain.Akka.DTO;
using Scoop.Akka.Messages.Commands;
using Scoop.Akka.Messages.Events;
using Scoop.Akka.DTO.Interface;
using InstallationDomain.Akka.DTO.Interface;
using DomainMapComponentInfo = InstallationDomain.Akka.Messages.Queries.MapComponentInfo;
using DomainMappedComponentInfo = InstallationDomain.Akka.Messages.Queries.MappedComponentInfo;
using DomainMappedComponentsInstalled = InstallationDomain.Akka.Messages.Queries.MappedComponentsInstalled;

namespace InstallationDomain.Akka.Scoop.Actors;

public class ScoopInstallationDomainMapActor : ReceiveActor
{
    public const string Name = "ScoopInstallationDomainMapActor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    /// <summary>
    /// Topics this actor listens on: the two incoming requests and the two replies to the commands
    /// it publishes. The same list drives subscription in PreStart and unsubscription in PostStop.
    /// </summary>
    private readonly IEnumerable<string> _topicsSubscribe = new List<string>() { MapComponentInfo.Topic, MappedAppInfo.Topic,
                                                                                 MapComponentsInstalled.Topic, MappedAppsInstalled.Topic };

    public ScoopInstallationDomainMapActor()
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;

        // Installs the Ready handlers as the actor's behavior; messages of any other type fall
        // through to Unhandled.
        Become(Ready);
    }

    public static Props CreateProps()
    {
        return Props.Create<ScoopInstallationDomainMapActor>();
    }

    /// <summary>
    /// Overrides the base behavior without calling it, so unmatched messages are only logged at
    /// debug level and not reported any further.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");

        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        base.PostStop();
    }

    private void Ready()
    {
        Receive((DomainMapComponentInfo msg) =>
        {
            _log.Info(DomainMapComponentInfo.Topic, $"Requestor: {msg.RequestorId} - Component: {msg.ComponentName}");

            var request = new MapAppInfo(msg.RequestorId, msg.ComponentName);

            _mediator.Tell(new Publish(MapAppInfo.Topic, request));
        });

        // Each reply carries either an error or app details. An error is passed through as it is;
        // otherwise the details are reduced to a component element before publishing.
        Receive((MappedAppInfo msg) =>
        {
            _log.Info(MappedAppInfo.Topic, $"Requestor: {msg.RequestorId} - IsOk: {msg.Info.IsOk} - IsError: {msg.Info.IsError}");

            DomainMappedComponentInfo response;
            if (msg.Info.IsError)
            {
                response = new DomainMappedComponentInfo(msg.RequestorId, msg.Info.Error);
            }
            else 
            {
                response = new DomainMappedComponentInfo(msg.RequestorId, ConvertToComponentElement(msg.Info.Ok));
            }

            _mediator.Tell(new Publish(DomainMappedComponentInfo.Topic, response));
        });

        Receive((MapComponentsInstalled msg) =>
        {
            _log.Info(MapComponentsInstalled.Topic, $"Requestor: {msg.RequestorId}");
            _log.Info("Map Components Installed Received.");
            var request = new MapAppsInstalled(msg.RequestorId);
            _mediator.Tell(new Publish(MapAppsInstalled.Topic, request));
        });
        
        Receive((MappedAppsInstalled msg) =>
        {
            _log.Info(MappedAppsInstalled.Topic, $"Requestor: {msg.RequestorId}");
            
            // Rebuilds the installed-apps map under the same keys with domain component details.
            // Add throws on a repeated key, which would abort the handler before any response is
            // published.
            IDictionary<string,IComponentDetails> componentsInstalled = new Dictionary<string, IComponentDetails>();

            msg.Apps.ForEach(app => 
            {
                _log.Debug($"App Name: {app.Value.Name} - App Version: {app.Value.Version} - App Owner: {app.Value.Owner}");
                componentsInstalled.Add(app.Key, ConvertToComponentDetails(app.Value));
            });

            var response = new DomainMappedComponentsInstalled(msg.RequestorId, componentsInstalled);

            _mediator.Tell(new Publish(DomainMappedComponentsInstalled.Topic, response));
        });

    }

    /// <summary>
    /// Keeps only the name and version, so the owner is dropped here, unlike in
    /// ConvertToComponentDetails.
    /// </summary>
    private IComponentElement ConvertToComponentElement(IAppDetails app)
    {
        return new ComponentElement(app.Name, app.Version);
    }

    private IComponentDetails ConvertToComponentDetails(IAppDetails app) 
    {
        return new ComponentDetails(app.Name, app.Version, app.Owner);    
    }
}
