/*
 * Actor that tracks the health providers of one provisioned device and publishes their changes as
 * digital-twin JSON over distributed pub-sub. It starts in the Disconnected behaviour. A
 * FinishProvision there records the device id and schedules a randomly delayed
 * ProvisionStartupDelayed to itself. When that arrives, the actor switches to Connected and asks
 * for the available providers. In Connected, availability, sensor and state events are filtered
 * against the configured wanted metrics and stored per provider. Each event is turned into JSON by
 * IDigitalTwinMapper, and the JSON is broadcast as PublishChanges. A CancelProvision in either
 * behaviour clears all state and returns to Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.BelraRo.Akka.Configurations;
using Ixdalin.BelraRo.Akka.Extensions;
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Features.Health.Messages;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events;
using Ixdalin.BelraRo.Akka.Features.Health.ValueObject;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;
using Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using Microsoft.Extensions.Options;
using Ixdalin.Foundation.Collections.Generic;
using FinishProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.FinishProvision;
using CancelProvision = Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands.CancelProvision;
using MapHealthProvidersAvailable = Ixdalin.BelraRo.Akka.Features.Health.Messages.Commands.MapHealthProvidersAvailable;

namespace Ixdalin.BelraRo.Akka.Features.Health.Actors;

public class HealthManager : ReceiveActor
{
    public const string Name = nameof(HealthManager);

    private readonly ILoggingAdapter _log;
    private readonly IActorRef _mediator;
    private readonly IDigitalTwinMapper _digitalTwinMapper;
    
    // HealthProvider as state
    private string _deviceId;
    /// <summary>
    /// Providers seen since the last reset, keyed by the provider name from the incoming events.
    /// ResetSelfState replaces this with an empty dictionary.
    /// </summary>
    private IDictionary<string, HealthProvider> _providers;
    /// <summary>
    /// Handle to the pending startup-delay message, so that a cancel can stop it from moving the
    /// actor to Connected later.
    /// </summary>
    private ICancelable _startupDelay;

    private readonly BelraRoOptions _options;
    /// <summary>
    /// Topics joined in PreStart and left in PostStop. A message type missing from this list never
    /// reaches the actor through the mediator.
    /// </summary>
    private readonly string[] _topicsSubscribe = [
        CancelProvision.TOPIC, 
        FinishProvision.TOPIC,
        MappedHealthProviderAvailable.TOPIC,
        MappedHealthProviderSensorsValue.TOPIC,
        MappedHealthProviderSensorValue.TOPIC,
        MappedHealthProviderState.TOPIC
    ];

    public HealthManager(IOptions<BelraRoOptions> options, IDigitalTwinMapper digitalTwinMapper)
    {
        ArgumentNullException.ThrowIfNull(options.Value);
        ArgumentNullException.ThrowIfNull(digitalTwinMapper);
        
        _options = options.Value;
        _digitalTwinMapper = digitalTwinMapper;
        
        _log = Context.GetLogger();
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        
        // Runs the reset from the constructor so the dictionary exists and the initial behaviour
        // is Disconnected before any message is handled.
        ResetSelfState();
    }

    public static Props CreateProps(IOptions<BelraRoOptions> options, IDigitalTwinMapper digitalTwinMapper)
        => Props.Create<HealthManager>(options, digitalTwinMapper);

    protected override void PreStart()
    {
        // Subscriptions go through the cluster mediator with Self as the subscriber, so published
        // messages arrive in this actor's mailbox.
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
        base.PreStart();
    }

    protected override void PostStop()
    {
        _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
        base.PostStop();
    }

    /// <summary>
    /// Handlers for the unprovisioned phase. Mapped provider events arriving now are not handled by
    /// this behaviour.
    /// </summary>
    private void Disconnected()
    {
        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // Also cancels any startup delay scheduled by an earlier FinishProvision, so the actor
            // stays disconnected.
            ResetSelfState();
        });

        Receive<FinishProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            _deviceId = msg.DeviceId;
            
            // Random.Next excludes its upper bound. For example, a minimum of 5 and a maximum of
            // 10 gives a whole-second delay from 5 to 9. Equal bounds give exactly the minimum,
            // and a minimum above the maximum makes Next throw.
            var delay = TimeSpan.FromSeconds(new Random().Next(msg.StartUpDelayMinimumInSeconds, msg.StartUpDelayMaximumInSeconds));

            // The delayed message keeps the original sender and correlation id. A second
            // FinishProvision overwrites this handle without cancelling the earlier schedule.
            _startupDelay = Context.System.Scheduler.ScheduleTellOnceCancelable(
            delay: delay, 
            receiver: Self, 
            message: new ProvisionStartupDelayed(msg.CorrelationId), 
            sender: Sender
        );
        });

        Receive<ProvisionStartupDelayed>(msg =>
        {
            // Become replaces the Disconnected handlers, so a later FinishProvision is not handled
            // until a CancelProvision resets the actor.
            Become(Connected);
            
            var cmd = new MapHealthProvidersAvailable(msg.CorrelationId);
            // Asks for the provider inventory. The answers come back as
            // MappedHealthProviderAvailable events handled in Connected.
            _mediator.Tell(new Publish(MapHealthProvidersAvailable.TOPIC, cmd));
        });
    }
    
    /// <summary>
    /// Handlers for the provisioned phase. They all use the device id stored from FinishProvision.
    /// </summary>
    private void Connected()
    {
        Receive<CancelProvision>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            ResetSelfState();
        });

        Receive<MappedHealthProviderAvailable>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            // A provider seen for the first time is created as DOWN, then immediately given the
            // state carried by the message.
            var state = HealthProviderState.DOWN;
            
            if (!_providers.TryGetValue(msg.Provider, out var provider))
            {
                _log.Debug("[{ReceiverName}] New Provider > [{Provider}]", Name, msg.Provider);
                provider = new HealthProvider(msg.Provider, state);
                _providers.Add(msg.Provider, provider);
            }

            provider.SetProviderPing(msg.LastPing);
            provider.SetProviderState(msg.State);
            
            // This is a deferred query, so the wanted-metric filter runs again each time it is
            // enumerated, both by the hash update and by the mapper. Sensor names are matched
            // case-insensitively.
            var activeSensors = msg.ActiveSensors
                .Where(sensor => _options.WantedMetrics.Any(m =>
                    m.Name.Equals(sensor.Key, StringComparison.OrdinalIgnoreCase)));

            // Only wanted sensors are kept, and each is tagged with its metric's category.
            // ToDictionary throws if two entries share a key.
            var availableSensors = msg.AvailableSensors
                                      .Where(sensor => _options.WantedMetrics.Any(m =>
                                          m.Name.Equals(sensor.Key, StringComparison.OrdinalIgnoreCase)))
                                      .ToDictionary(kvp => kvp.Key, kvp =>
                                      {
                                          // Find cannot return null here because the Where above
                                          // kept only keys that match a wanted metric by the same
                                          // comparison.
                                          var metric = _options.WantedMetrics.Find(m =>
                                              m.Name.Equals(kvp.Key, StringComparison.OrdinalIgnoreCase));
                                          return new HealthProviderAvailableSensor(kvp.Value.Name, kvp.Value.Unit,
                                              kvp.Value.UpdateInterval, metric.Category);
                                      });
            
            // The result is ignored here, but the stored hash lets the sensors-value handler skip
            // later updates that its false return reports as unchanged.
            provider.SetProviderActiveSensorsHash(activeSensors);
            
            // Publishing happens only when the mapper produces JSON. The provider is stored in the
            // dictionary either way.
            if (_digitalTwinMapper.TryMapHealthProvider(msg.CorrelationId, _deviceId,
                    provider.ProviderIdToString(), msg.State.Name, provider.PingToString(), msg.UpdateInterval,
                    activeSensors, availableSensors, out var json))
            {
                var cmd = new PublishChanges(msg.CorrelationId, json);
                _mediator.Tell(new Publish(PublishChanges.TOPIC, cmd));
            }
            
            _providers[msg.Provider] = provider;
        });
        
        Receive<MappedHealthProviderSensorsValue>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            if (!_providers.TryGetValue(msg.Provider, out var provider))
            {
                _log.Debug("[{ReceiverName}] No Provider Founded > [{Provider}]", Name, msg.Provider);
                return;
            }
            
            // Sensor updates are dropped unless the provider's last known state is RUNNING.
            if (!provider.State.Equals(HealthProviderState.RUNNING))
            {
                _log.Debug("[{ReceiverName}] Provider DOWN > [{Provider}]", Name, msg.Provider);
                return;
            }
            
            var sensors = msg.Sensors.Where(sensor => _options.WantedMetrics.Any(m =>
                m.Name.Equals(sensor.Key, StringComparison.OrdinalIgnoreCase)));

            // Returns early when none of the reported sensors is a wanted metric, so no empty
            // update is mapped.
            if (!sensors.Any())
            {
                _log.Debug("[{ReceiverName}] No Metric Wanted Founded > [{Provider}] ", Name, msg.Provider);
                return;
            }
            
            // A false return means the filtered sensors match the stored hash, so nothing is
            // republished.
            if (!provider.SetProviderActiveSensorsHash(sensors))
            {
                _log.Debug("[{ReceiverName}] No Changes on Metrics > [{Provider}] ", Name, msg.Provider);
                return;
            }

            if (!_digitalTwinMapper.TryMapHealthProviderActiveSensors(msg.CorrelationId, _deviceId, provider.ProviderIdToString(), sensors,
                    out var json))
            {
                _log.Debug("[{ReceiverName}] No Digital Twin of Health Provider Active Sensors", Name);
                return;
            }
            
            var cmd = new PublishChanges(msg.CorrelationId, json);
            _mediator.Tell(new Publish(PublishChanges.TOPIC, cmd));
        });
        
        Receive<MappedHealthProviderSensorValue>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            if (!_providers.TryGetValue(msg.Provider, out var provider))
            {
                _log.Debug("[{ReceiverName}] No Provider Founded > [{Provider}]", Name, msg.Provider);
                return;
            }
            
            if (!provider.State.Equals(HealthProviderState.RUNNING))
            {
                _log.Debug("[{ReceiverName}] Provider DOWN > [{Provider}]", Name, msg.Provider);
                return;
            }
            
            // A single-sensor update must name a wanted metric. Unlike the batch handler, it has
            // no hash check, so every wanted reading is mapped.
            if (!_options.WantedMetrics
                .Any(m => m.Name.Equals(msg.Sensor.Name, StringComparison.OrdinalIgnoreCase)))
            {
                _log.Debug("[{ReceiverName}] Metric not Wanted > [{Provider}] | [{Sensor}]", Name, msg.Provider, msg.Sensor.Name);
                return;
            }

            if (!_digitalTwinMapper.TryMapHealthProviderActiveSensor(msg.CorrelationId, _deviceId, provider.ProviderIdToString(),
                    msg.Sensor, out var json))
            {
                _log.Debug("[{ReceiverName}] No Digital Twin of Health Provider Active Sensor", Name);
                return;
            }

            var cmd = new PublishChanges(msg.CorrelationId, json);
            _mediator.Tell(new Publish(PublishChanges.TOPIC, cmd));
        });

        Receive<MappedHealthProviderState>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            if (!_providers.TryGetValue(msg.Provider, out var provider))
            {
                _log.Debug("[{ReceiverName}] No Provider Founded > [{Provider}]", Name, msg.Provider);
                return;
            }

            // Collects up to two JSON documents, ping and state, so they go out together in one
            // PublishChanges.
            IList<string> jsons = new List<string>();
            
            provider.SetProviderPing(msg.Ping);
            // The ping is mapped on every state message, whether or not the state changed.
            if (_digitalTwinMapper.TryMapHealthProviderPing(msg.CorrelationId, _deviceId, provider.ProviderIdToString(),
                    provider.PingToString(), out var jsonPing))
            {
                jsons.Add(jsonPing);
            }

            // Captured before SetProviderState overwrites it, so the DOWN-to-RUNNING transition
            // can be detected below.
            var previousState = provider.State;
            var hasChangedState = provider.SetProviderState(msg.State);
            _providers[msg.Provider] = provider;
            if (hasChangedState)
            {
                if (_digitalTwinMapper.TryMapHealthProviderState(msg.CorrelationId, _deviceId, provider.ProviderIdToString(), msg.State.Name, out var jsonState))
                {
                    jsons.Add(jsonState);
                }

                // A provider coming back up (DOWN to RUNNING) triggers a fresh inventory request,
                // so its availability and sensors are mapped again.
                if (previousState.Equals(HealthProviderState.DOWN) && provider.State.Equals(HealthProviderState.RUNNING))
                {
                    var cmd = new MapHealthProvidersAvailable(msg.CorrelationId);
                    _mediator.Tell(new Publish(MapHealthProvidersAvailable.TOPIC, cmd));
                }
            }

            // Returns without publishing when both mappings failed, or when only the ping mapping
            // was tried and it failed.
            if (jsons.Any())
            {
                var cmd = new PublishChanges(msg.CorrelationId, jsons.ToArray());
                _mediator.Tell(new Publish(PublishChanges.TOPIC, cmd));
            }
        });
    }

    /// <summary>
    /// Clears the device id and providers, cancels any pending startup delay, and switches to the
    /// Disconnected handlers. It is used by the constructor and by both CancelProvision handlers.
    /// </summary>
    private void ResetSelfState()
    {
        _deviceId = string.Empty;
        _providers = new Dictionary<string, HealthProvider>();
        
        // Handles the null that exists before any FinishProvision has scheduled a delay.
        _startupDelay.CancelIfNotNull();
            
        Become(Disconnected);
    }
}
