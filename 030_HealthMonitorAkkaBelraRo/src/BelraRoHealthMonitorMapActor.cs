/*
 * Bridges health-monitor events onto the BelraRo side over Akka's distributed pub-sub. The actor
 * subscribes to four topics when it starts. For each message it receives, it logs a summary, asks
 * the injected IBelraRoHealthMonitorMap to convert it, and publishes the result under a topic
 * named after the converted message's type. PostStop undoes the subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.BelraRo.Akka.Messages.Events;
using HealthMonitor.Akka.BelraRo.Services.Contract;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using MetricsReadingUpdated = HealthMonitor.Akka.Messages.Events.MetricsReadingUpdated;
using MappedProviderAvailable = HealthMonitor.Akka.Messages.Events.MappedProviderAvailable;
using MapHealthProvidersAvailable = Ixdalin.BelraRo.Akka.Messages.Commands.MapHealthProvidersAvailable;

namespace HealthMonitor.Akka.BelraRo
{
    public class BelraRoHealthMonitorMapActor : ReceiveActor
    {
        public const string Name = nameof(BelraRoHealthMonitorMapActor);

        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly IBelraRoHealthMonitorMap _mapService;

        /// <summary>
        /// Subscription topics are the names of the AkkaSettings.Topics members, while the topics
        /// published in Ready are the names of the produced message types, so the two sets are
        /// separate strings.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string>
        {
            nameof(AkkaSettings.Topics.MetricsReadingUpdated),
            nameof(AkkaSettings.Topics.ProviderStateUpdated),
            nameof(AkkaSettings.Topics.MapHealthProvidersAvailable),
            nameof(AkkaSettings.Topics.MappedProviderAvailable)
        };

        public BelraRoHealthMonitorMapActor(IBelraRoHealthMonitorMap mapService)
        {
            _mapService = mapService.ThrowIfNull(nameof(mapService));
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;

            // Ready only registers the Receive handlers; without this call every message would go
            // to Unhandled.
            Become(Ready);
        }

        public static Props CreateProps(IBelraRoHealthMonitorMap mapService) =>
            Props.Create<BelraRoHealthMonitorMapActor>(mapService);

        /// <summary>
        /// Messages with no handler are logged at debug level by type name, and base.Unhandled is
        /// not called.
        /// </summary>
        protected override void Unhandled(object message) => 
            _log.Debug($"{message.GetType().Name}", "Message Unhandle");

        protected override void PreStart()
        {
            _log.Debug("Started.");
            // One Subscribe per topic goes to the mediator with Self as subscriber, so messages
            // published on those topics reach this actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            // Mirrors PreStart so the mediator stops routing these topics to the stopped actor.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }

        private void Ready()
        {
            Receive<MetricsReadingUpdated>(msg =>
            {
                // Count() enumerates the readings only to log how many arrived.
                _log.Info(nameof(MetricsReadingUpdated), $"Provider: {msg.Provider} - Metrics: {msg.Readings.Count()}");

                var brokenMsg = _mapService.MapMappedHealthProviderSensorsValue(msg);

                // The publish topic is the mapped type's name, which is not among the subscribed
                // topics, so this actor does not receive its own output.
                _mediator.Tell(new Publish(nameof(MappedHealthProviderSensorsValue), brokenMsg));
            });

            Receive<ProviderStateUpdated>(msg =>
            {
                _log.Info(nameof(ProviderStateUpdated), $"Provider: {msg.Provider} - Ping: {msg.Ping} - State: {msg.State}");

                var stateMsg = _mapService.MapMappedHealthProviderState(msg);

                _mediator.Tell(new Publish(nameof(MappedHealthProviderState), stateMsg));
            });

            Receive<MapHealthProvidersAvailable>(msg =>
            {
                _log.Info(nameof(MapHealthProvidersAvailable), $"Requestor: {msg.RequestorId}");

                var healthMonitorMsg = _mapService.MapMapHealthProvidersAvailable(msg);

                _mediator.Tell(new Publish(nameof(MapProvidersAvailable), healthMonitorMsg));
            });

            Receive<MappedProviderAvailable>(msg =>
            {
                _log.Info(nameof(MappedProviderAvailable), $"Requestor: {msg.RequestorId}");

                var mapMsg = _mapService.MapMappedProviderAvailable(msg);

                // The alias at the top makes this handler match the HealthMonitor
                // MappedProviderAvailable event, and the service copies its requestor id into the
                // published reply.
                _mediator.Tell(new Publish(nameof(MappedHealthProviderAvailable), mapMsg));
            });
        }
    }
}
