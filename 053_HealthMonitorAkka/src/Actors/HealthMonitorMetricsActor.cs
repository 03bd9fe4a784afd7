/*
 * Drives a polling cycle over cluster publish-subscribe. After start it subscribes to the
 * MetricsReadingReceived topic and schedules FetchMetricsReading to itself, first after one second
 * and then every PoolingInterval. Each tick is republished on the FetchMetricsReading topic for
 * any subscriber to answer. Replies arriving as MetricsReadingReceived are cut down to the
 * configured wanted metrics and published as MetricsReadingUpdated. PostStop removes the
 * subscriptions and cancels the schedule.
 */
using Akka;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using HealthMonitor.Akka.Configurations;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using Microsoft.Extensions.Options;

namespace HealthMonitor.Akka.Actors;

/// <summary>
///  Health Monitor Actor - generates StatusDetails.
/// </summary>
public class HealthMonitorMetricsActor : ReceiveActor
{
    public const string Name = "HealthMonitorMetricsActor";

    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly HealthMonitorOptions _options;

    private ICancelable _requestDataTask = null!;
    /// <summary>
    /// PreStart subscribes and PostStop unsubscribes by walking this same list, so the two stay
    /// paired.
    /// </summary>
    private readonly IEnumerable<string> topicsSubscribe = new List<string>()
                                                               {
                                                                   nameof(MetricsReadingReceived),
                                                               };

    /// <summary>
    /// Initializes a new instance of the <see cref="HealthMonitorMetricsActor"/> class.
    /// </summary>
    /// <param name="options">The options monitor.</param>
    public HealthMonitorMetricsActor(IOptionsMonitor<HealthMonitorOptions> options)
    {
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        // The options are read once here, and the actor keeps this snapshot for its whole
        // lifetime.
        _options = options.CurrentValue;

        Become(Ready);
    }

    /// <summary>
    /// Creates the props.
    /// </summary>
    /// <param name="options">The options.</param>
    /// <returns></returns>
    public static Props CreateProps(IOptionsMonitor<HealthMonitorOptions> options)
    {
        return Props.Create<HealthMonitorMetricsActor>(options);
    }

    /// <summary>
    /// Logs the message type name at debug level and does not call the base handling.
    /// </summary>
    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        // The message object is built once here, so every tick carries the same RequestorId.
        _requestDataTask = Context.System.Scheduler.ScheduleTellRepeatedlyCancelable(TimeSpan.FromSeconds(01), _options.PoolingInterval,
                                                                                     Self, new FetchMetricsReading(), ActorRefs.Nobody);
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        _requestDataTask.CancelIfNotNull();
        base.PostStop();
    }

    private void Ready()
    {
        Receive<FetchMetricsReading>(msg =>
        {
            _log.Info(nameof(FetchMetricsReading), $"Requestor: {msg.RequestorId}");
            _mediator.Tell(new Publish(nameof(FetchMetricsReading), msg));
        });

        Receive<MetricsReadingReceived>(msg =>
        {
            _log.Info(nameof(MetricsReadingReceived), $"Number of Metrics: {msg.Readings.Count()} ");

            // A reading is kept when any wanted metric name matches its metric name, ignoring
            // case; for example, a wanted "cpu" keeps a reading named "CPU". Where is deferred, so
            // the match runs only when the sequence is enumerated.
            var filteredMetrics = msg.Readings.Where(reading => _options.WantedMetrics
                                                                        .Any(m => m.Name
                                                                                   .Equals(reading.Value.Metric.Name, StringComparison.OrdinalIgnoreCase)));

            var metricsReadingUpdated = new MetricsReadingUpdated(msg.Provider, filteredMetrics);
            _mediator.Tell(new Publish(nameof(MetricsReadingUpdated), metricsReadingUpdated));
        });
    }
}
