/*
 * Answers requests for installed-app details that arrive over distributed pub-sub. Each
 * MapAppsInstalled or MapAppInfo message starts a worker actor through the actor factory, which
 * runs the Scoop installed-apps command, and the actor records which app name that worker serves.
 * When a worker reports ProcessSequenceExecuted, the worker is stopped and forgotten, its output
 * is mapped through IMapProcessedInfo, and the result is published on the MappedAppsInstalled or
 * MappedAppInfo topic. The subscription lasts from PreStart to PostStop.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.Foundation.Akka;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Scoop.Akka.Features.Apps.DTO;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Apps.Messages.Events;
using Ixdalin.Scoop.Akka.Features.Apps.Services.Contract;
using Ixdalin.Scoop.Akka.Services.Contract;
using Ixdalin.Scoop.Akka.Extensions;
using Ixdalin.Scoop.Akka.Features.Commands;
using Ixdalin.Scoop.Akka.Messages.Contract;


namespace Ixdalin.Scoop.Akka.Features.Apps.Actors;

public class ScoopAppsMapper : ReceiveActor
{
    public const string Name = nameof(ScoopAppsMapper);
    /// <summary>
    /// This app name is recorded for workers started by MapAppsInstalled. A MapAppInfo that asks
    /// for an app named exactly "system" is also handled as the all-apps case.
    /// </summary>
    private const string ALL_COMPONENTS = "system";

    private readonly ILoggingAdapter _log   = null!;
    private readonly IActorRef       _mediator = null!;

    private readonly IMapProcessedInfo          _mapProcessedInfo;
    private readonly IScoopActorFactory _actorFactory;

    private readonly string[]                   _topicsSubscribe = [MapAppInfo.TOPIC, MapAppsInstalled.TOPIC];
    /// <summary>
    /// Maps each running worker to the app name it was started for. Entries are added in
    /// RequestScoopInfo and removed when that worker's ProcessSequenceExecuted arrives.
    /// </summary>
    private readonly IDictionary<IActorRef, string> _workers; 
    
    public ScoopAppsMapper(IScoopActorFactory actorFactory, IMapProcessedInfo mapProcessedInfo)
    {
        ArgumentNullException.ThrowIfNull(actorFactory);
        ArgumentNullException.ThrowIfNull(mapProcessedInfo);
        
        _actorFactory = actorFactory;
        _mapProcessedInfo        = mapProcessedInfo;
        _log = Context.GetLogger();
        // Replies are published through this cluster pub-sub mediator rather than sent back to
        // Sender.
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        _workers = new Dictionary<IActorRef, string>();

        Receive<MapAppsInstalled>( msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender); 
            RequestScoopInfo(msg.CorrelationId);
        });
        
        Receive<MapAppInfo>( msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender); 
            RequestScoopInfo(msg.CorrelationId, msg.AppName);
        });
        
        Receive<ProcessSequenceExecuted>( msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender); 
            // Completions from a sender that is not in _workers are dropped, for example a
            // repeated completion from a worker that was already removed.
            if( !_workers.TryGetValue(Sender, out var appName))
                return;
            
            Context.Stop(Sender);
            _workers.Remove(Sender);
            
            // The comparison is ordinal and case-sensitive, unlike the app lookup further down.
            var allApps = appName.Equals(ALL_COMPONENTS);
            
            // A failed mapping is reported as an error only for a single-app request. In the
            // all-apps case, execution goes on and publishes whatever the out parameter holds.
            if( !_mapProcessedInfo.TryGetAppsDetails( msg, out var apps) && !allApps)
            {
                _log.Error("Request command executed");
                var error = new MappedAppInfo(msg.RequesterId, appName, new Exception("Processed Info Invalid"));
                _mediator.Tell(new  Publish(MappedAppInfo.TOPIC, error));
                return;
            }

            if( allApps)
            {
                var allAppsMapped = new MappedAppsInstalled(msg.RequesterId, apps);
                _mediator.Tell(new  Publish(MappedAppsInstalled.TOPIC, allAppsMapped));
                return;
            }
            
            // The lookup ignores case, so a request for "Git" matches an entry keyed "git"; the
            // reply still carries the requested spelling.
            var result = apps
               .Where(pair => pair.Key.Equals(appName, StringComparison.OrdinalIgnoreCase));
            
            MappedAppInfo? mappedApp;
            
            // An app that is missing from the output is still answered, with an AppDetails built
            // from the name alone instead of an error.
            if(result.Any())
                mappedApp = new MappedAppInfo(msg.RequesterId, appName, result.FirstOrDefault().Value);
            else
                mappedApp = new MappedAppInfo(msg.RequesterId, appName, new AppDetails(appName));
            
            _mediator.Tell(new  Publish(MappedAppInfo.TOPIC, mappedApp));
        });
    }

    /// <summary>
    /// Builds Props directly from the two given dependencies and does not use the dependency
    /// resolver.
    /// </summary>
    public static Props CreateProps(IScoopActorFactory actorFactory, IMapProcessedInfo validateProcessedInfo) =>
        Props.Create<ScoopAppsMapper>(actorFactory, validateProcessedInfo);

    protected override void PreStart()
    {
        // Subscribes Self to both request topics so that messages published on them are delivered
        // to this actor.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    /// <summary>
    /// Builds one ProcessSequence from the installed-apps command, turning each command into a
    /// start-without-wait process command tagged with the correlation id. OfType removes any result
    /// that is not a ProcessCommand. A new worker is created for every request. It is registered
    /// after Tell, and this still happens before its reply is handled, because the actor processes
    /// one message at a time.
    /// </summary>
    private void RequestScoopInfo(Guid correlationId, string appName = ALL_COMPONENTS )
    {
        var sequence = new ProcessSequence(
            ScoopCommandFactory.GenerateScoopExecutableCommand(ScoopCommandType.getInstalledApps, Array.Empty<string>(), string.Empty)
                .Select(command => StartProcessFactory.CreateStartProcessWithoutWait(correlationId, command))
                .OfType<ProcessCommand>());

        var actor = _actorFactory.CreateActor("ProcessActor", Context);
        actor.Tell( sequence );
        _workers.Add(actor, appName);
    }
}
