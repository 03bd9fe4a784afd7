/*
 * Bridges the cluster's distributed pub-sub mediator and the health providers. The actor
 * subscribes to three topics, publishes a FetchHeartbeats request on a repeating timer, and
 * republishes each reply in a new form. A failed heartbeat is published as a DOWN
 * ProviderStateUpdated stamped with the local time. A provider-map request is relayed as
 * MapProvidersStatus. Each mapped status comes back as MappedProviderAvailable, carrying either
 * the error or only the configured wanted metrics. PreStart creates the subscriptions and the
 * timer, and PostStop releases both.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.Configurations;
using HealthMonitor.Akka.DTO;
using HealthMonitor.Akka.DTO.Interface;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Akka.Messages.Queries;
using Microsoft.Extensions.Options;

namespace HealthMonitor.Akka.Actors;

public class HealthMonitorProvidersActor : ReceiveActor
{
    public const string Name = "HealthMonitorProvidersActor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly HealthMonitorOptions _options;

    /// <summary>
    /// Stays null until PreStart schedules the timer, and is cancelled in PostStop.
    /// </summary>
    private ICancelable? _requestDataTask;

    /// <summary>
    /// These are the message types handled in Ready. FetchHeartbeats is left out, so this actor
    /// does not get its own published requests back.
    /// </summary>
    private readonly IEnumerable<string> topicsSubscribe = new List<string>() {"HeartbeatReceived", "MapProvidersAvailable", "MappedProviderStatus"};

    public HealthMonitorProvidersActor(IOptionsMonitor<HealthMonitorOptions> options)
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // The options are read once at construction, so later configuration reloads are not seen
        // by this actor.
        _options = options.CurrentValue;

        Become(Ready);
    }

    public static Props CreateProps(IOptionsMonitor<HealthMonitorOptions> options)
    {
        return Props.Create<HealthMonitorProvidersActor>(options);
    }

    /// <summary>
    /// The base handler is not called, so unhandled messages are only logged.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        // The first FetchHeartbeats tick arrives one second after start, then one arrives every
        // PingInterval, each with no sender.
        _log.Debug("Started.");

        // subscribing interested topics
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

        // Requesting heartbeats from providers
        _requestDataTask = Context.System.Scheduler
            .ScheduleTellRepeatedlyCancelable(
                TimeSpan.FromSeconds(1),
                _options.PingInterval,
                Self,
                new FetchHeartbeats(),
                ActorRefs.Nobody);

        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");

        // unsubscribing topics
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

        // The timer may never have been assigned if PreStart failed, so the cancel is
        // null-tolerant.
        _requestDataTask.CancelIfNotNull();

        base.PostStop();
    }

    private void Ready()
    {
        Receive<FetchHeartbeats>(msg =>
        {
            _log.Info(nameof(FetchHeartbeats), $"Requestor: {msg.RequestorId}");

            // The message is republished unchanged on the topic named after its type.
            _mediator.Tell(new Publish(nameof(FetchHeartbeats), msg));
        });

        Receive<HeartbeatReceived>(msg =>
        {
            _log.Info(nameof(HeartbeatReceived), $"Requestor: {msg.RequestorId}");

            // No reply time exists on error, so DOWN is stamped with the local clock.
            if (msg.Response.IsError)
            {
                _log.Debug("Heartbeat with Error");

                // Provider inoperante, enviar msg informando falha
                var down = new ProviderStateUpdated(msg.Provider, DateTimeOffset.Now, ProviderState.DOWN);
                _mediator.Tell(new Publish(nameof(ProviderStateUpdated), down));
                return;
            }

            // On success, the provider's own reported ping time and state are passed through.
            var updated = new ProviderStateUpdated(msg.Provider, msg.Response.Ok.Ping, msg.Response.Ok.State);
            _mediator.Tell(new Publish(nameof(ProviderStateUpdated), updated));
        });

        Receive<MapProvidersAvailable>(msg =>
        {
            _log.Info(nameof(MapProvidersAvailable), $"Requestor: {msg.RequestorId}");

            // Only the requestor id is forwarded, so the replies can be matched to the request.
            var map = new MapProvidersStatus(msg.RequestorId);
            _mediator.Tell(new Publish(nameof(MapProvidersStatus), map));
        });

        Receive<MappedProviderStatus>(msg =>
        {
            _log.Info(nameof(MappedProviderStatus), $"Requestor: {msg.RequestorId}");

            if (msg.Status.IsError)
            {
                _log.Debug("Provider Status with Error");

                // Provider inoperante, enviar msg informando falha
                var err = new MappedProviderAvailable(msg.RequestorId, msg.Provider, msg.Status.Error);
                _mediator.Tell(new Publish(nameof(MappedProviderAvailable), err));
                return;
            }
            
            // Filter only wanted metrics
            var metrics = new Dictionary<string, IMetricReadingDetails>();
            msg.Status.Ok.Metrics.ForEach(metric =>
            {
                // Names match case-insensitively, and the configured category replaces the
                // reading's. For example, a reported "CPU" matches a configured "cpu", and "disk"
                // is dropped if it is not configured.
                var mapped = _options.WantedMetrics.Find(m => m.Name.Equals(metric.Key, StringComparison.OrdinalIgnoreCase));
                if (mapped is null)
                    return;
                
                var readingDetails = metric.Value;
                metrics.Add(
                    metric.Key,
                    new MetricReadingDetails(
                        readingDetails.Metric.Name,
                        readingDetails.Metric.Unit,
                        mapped.Category,
                        readingDetails.Value,
                        readingDetails.Rating));
            });

            // If no metric matches, the status is still published with an empty metrics map.
            var stts = new MappedProviderAvailable(
                msg.RequestorId,
                msg.Provider,
                new StatusDetails(
                    msg.Status.Ok.State,
                    msg.Status.Ok.Ping,
                    metrics));

            _mediator.Tell(new Publish(nameof(MappedProviderAvailable), stts));
        });
    }
}
