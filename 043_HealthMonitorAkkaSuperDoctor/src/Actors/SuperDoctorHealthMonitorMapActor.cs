/*
 * Bridges health monitor requests to the SuperDoctor provider over the cluster's distributed
 * pub-sub mediator, in three request and reply pairs: metrics readings, heartbeats and full
 * status. Each incoming message arrives on a topic named after its type and is converted by the
 * injected map service. The result is then published on the topic named after the outgoing message
 * type. Subscriptions are made in PreStart and dropped in PostStop, and provider replies are
 * tagged with a fixed provider name before being republished.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Akka.Messages.Queries;
using HealthMonitor.Akka.SuperDoctor.Services.Contract;
using SuperDoctor.Akka.Messages.Events;
using SuperDoctor.Akka.Messages.Queries;

namespace HealthMonitor.Akka.SuperDoctor.Actors;

public class SuperDoctorHealthMonitorMapActor : ReceiveActor
{
    public const string Name = nameof(SuperDoctorHealthMonitorMapActor);
    /// <summary>
    /// Provider label passed to all three reply mappings, so every event this actor publishes
    /// carries the same provider name.
    /// </summary>
    private const string PROVIDER_NAME = "Super_Doctor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly IHealthMonitorSuperDoctorMap _mapService;

    /// <summary>
    /// Topics are the type names of the six messages Ready handles, so a publisher must use the
    /// same nameof string for its message to reach this actor.
    /// </summary>
    private readonly IEnumerable<string> topicsSubscribe = new List<string>
    {
	    nameof(FetchMetricsReading),
	    nameof(MappedLogMostRecentData),
	    nameof(FetchHeartbeats),
	    nameof(StateResponse),
	    nameof(MapProvidersStatus),
	    nameof(MappedFullStatus)
    };

    public SuperDoctorHealthMonitorMapActor(IHealthMonitorSuperDoctorMap mapService)
    {
        _mapService = mapService.ThrowIfNull();
        
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());

        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        
        // Registers the Ready handlers as the actor's behaviour. Without this call, no Receive is
        // set and messages fall through to Unhandled.
        Become(Ready);
    }

    public static Props CreateProps(IHealthMonitorSuperDoctorMap mapService)
    {
        return Props.Create<SuperDoctorHealthMonitorMapActor>(mapService);
    }

    /// <summary>
    /// Does not call the base method, so unmatched messages are only logged at debug level by type
    /// name and are not reported as unhandled on the event stream.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    #region Actor Life

    protected override void PreStart()
    {
        _log.Debug("Started.");

		// Subscribe is told, not awaited, so the actor may begin handling messages before the
		// mediator has registered each topic.
		topicsSubscribe.ForEach(topic => {
            _mediator.Tell(new Subscribe(topic, Self));
        });

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        topicsSubscribe.ForEach(topic => {
            _mediator.Tell(new Unsubscribe(topic, Self));
        });

        base.PostStop();
    }

    #endregion
    
    private void Ready()
    {
        Receive<FetchMetricsReading>(msg =>
        {
            _log.Info(nameof(FetchMetricsReading), $"Requestor: {msg.RequestorId}");
            var requestToProvider = _mapService.MapFetchMetricsReading(msg);
			// Published on the topic named after the provider's MapLogMostRecentData command. The
			// provider's reply comes back through the MappedLogMostRecentData handler below.
			_mediator.Tell(new Publish(nameof(global::SuperDoctor.Akka.Messages.Commands.MapLogMostRecentData), requestToProvider));
        });

        Receive<MappedLogMostRecentData>(msg =>
        {
            _log.Info(nameof(MappedLogMostRecentData), $"Requestor: {msg.RequestorId}");

			// A provider error ends the exchange here: it is logged at debug level and no
			// MetricsReadingReceived is published for that request.
			if (msg.Data.IsError)
			{
				_log.Debug("Log Most Recent Data with error: " + msg.Data.Error.Message);
				return;
			}

			var response = _mapService.MapMappedLogMostRecentData(PROVIDER_NAME, msg);
			_mediator.Tell(new Publish(nameof(MetricsReadingReceived), response));
        });

        Receive<FetchHeartbeats>(msg =>
        {
            _log.Info(nameof(FetchHeartbeats), $"Requestor: {msg.RequestorId}");
            var requestToProvider = _mapService.MapFetchHeartbeats(msg);
            _mediator.Tell(new Publish(nameof(StateRequest), requestToProvider));
        });

        Receive<StateResponse>(msg =>
        {
            _log.Info(nameof(StateResponse), $"Requestor: {msg.RequestorId}");
            var response = _mapService.MapStateResponse(PROVIDER_NAME, msg);
            _mediator.Tell(new Publish(nameof(HeartbeatReceived), response));
        });
        
        Receive<MapProvidersStatus>(msg =>
        {
            _log.Info(nameof(MapProvidersStatus), $"Requestor: {msg.RequestorId}");
            var requestToProvider = _mapService.MapRequestProvidersStatus(msg);
            _mediator.Tell(new Publish(nameof(global::SuperDoctor.Akka.Messages.Commands.MapFullStatus), requestToProvider));
        });

        Receive<MappedFullStatus>(msg =>
        {
            _log.Info(nameof(MappedFullStatus), $"Requestor: {msg.RequestorId}");
            var response = _mapService.MapMappedFullStatus(PROVIDER_NAME, msg);
            _mediator.Tell(new Publish(nameof(MappedProviderStatus), response));
        });
    }
}
