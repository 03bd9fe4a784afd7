/*
 * Bridges health-provider events from the cluster pub-sub mediator to digital-twin modify commands
 * for one provisioned device. The actor starts in a disconnected behavior that waits for
 * FinishProvision. That message records the device id and outgoing topic, switches to the
 * connected behavior and requests provider snapshots; CancelProvision clears that state and
 * returns to disconnected. While connected, snapshots, sensor readings and ping/state updates each
 * become a DTO, go by blocking Ask to the digital-twin info actor, and the returned payload is
 * published as a ModifyCommand. Per-provider state kept in two dictionaries decides which updates
 * are forwarded and when a provider leaving DOWN gets a fresh snapshot.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.DTO.Interface;
using Ixdalin.Ditto.Akka.Messages.Commands;
using Ixdalin.Ditto.Akka.Messages.Events;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.BelraRo.Akka.Actors
{
    /// <summary>
    /// The subscriptions, behaviors and provider dictionaries all belong to one actor instance, and
    /// handlers run one message at a time, so the dictionaries are never touched concurrently.
    /// </summary>
    public class BelraRoHealthActor : ReceiveActor
    {
        #region Properties

        /// <summary>
        /// These topics are subscribed for the actor's whole life, so while disconnected every
        /// message on them except FinishProvision falls through to Unhandled.
        /// </summary>
        private readonly IEnumerable<string> _topicsSubscribe = new List<string>
        {
            "CancelProvision",
            "FinishProvision",
            "MappedHealthProviderAvailable",
            "MappedHealthProviderSensorsValue",
            "MappedHealthProviderState"
        };

        public const string Name = "BelraRoHealthActor";
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        /// <summary>
        /// Created fresh for each actor instance and attached to every MapHealthProvidersAvailable
        /// request it publishes.
        /// </summary>
        private readonly Guid _requesterId;
        /// <summary>
        /// Upper bound for each blocking Ask to the digital-twin info actor.
        /// </summary>
        private readonly TimeSpan _timeout;
        /// <summary>
        /// Last known state per provider id as received, spaces kept. Entries are added only
        /// through snapshot handling; the sensor and state handlers ignore ids not present here.
        /// </summary>
        private IDictionary<string, BelraRoHealthProviderState> _providersState;
        /// <summary>
        /// Providers that left DOWN and are waiting for a fresh snapshot; only key presence is
        /// checked, and the value is always true.
        /// </summary>
        private IDictionary<string, bool> _providersStateNeedAvailable;
        /// <summary>
        /// Either injected through the constructor or resolved lazily by InitDigitalTwinInfo.
        /// </summary>
        private ICanTell _infoDigitalTwinActor;
        /// <summary>
        /// Set by FinishProvision and cleared to empty by ResetSelfState, as is the topic below;
        /// every twin request and OperationDetails reads them.
        /// </summary>
        private string _deviceId;        
        private string _modifyTopicPublish;
        #endregion Properties


        #region Constructors

        /// <summary>
        /// ResetSelfState also installs Disconnected as the initial behavior, so FinishProvision is
        /// the only handled message until provisioning completes.
        /// </summary>
        public BelraRoHealthActor()
        {
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _requesterId = Guid.NewGuid();
            _timeout = TimeSpan.FromSeconds(10);
            ResetSelfState();
        }

        /// <summary>
        /// Runs the parameterless constructor first, then stores the injected actor so
        /// InitDigitalTwinInfo skips the path lookup.
        /// </summary>
        public BelraRoHealthActor(ICanTell infoDigitalTwinActor) : this()
        {
            _infoDigitalTwinActor = infoDigitalTwinActor;            
        }

        #endregion Constructors


        #region Factory
        /// <summary>
        /// Without an injected actor, the twin actor is looked up by path on first use.
        /// </summary>
        public static Props CreateProps() => Props.Create<BelraRoHealthActor>();

        public static Props CreateProps(ICanTell infoDigitalTwinActor) => Props.Create<BelraRoHealthActor>(infoDigitalTwinActor);

        #endregion Factory


        #region Receives


        /// <summary>
        /// Replaces the base handling with a debug entry naming the message type, for example
        /// FinishProvision arriving while already connected.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }
        #endregion Receives


        #region Commands Invoke

        protected override void PreStart()
        {
            _log.Debug("Started.");

            // One Subscribe per topic with Self as subscriber; PostStop sends the matching
            // Unsubscribe for the same list.
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");

            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            
            base.PostStop();
        }

        #endregion Commands Invoke
        private void Disconnected()
        {
            Receive<FinishProvision>(msg =>
            {
                _log.Info("FinishProvision", $"DeviceId:{msg.DeviceId} - TopicSubscribe:{msg.TopicSubscribe} - TopicPublish:{msg.TopicPublish}");
                RequestFullSnapshots(msg);
            });
        }

        private void Connected()
        {
            // Dropping all provider tracking means a later FinishProvision starts empty and treats
            // every provider's next snapshot as a first one.
            Receive<CancelProvision>(msg =>
            {
                _log.Info("CancelProvision", "I'm going to reset my self state");

                ResetSelfState();
            });

           
            Receive<MappedHealthProviderAvailable>(msg =>
            {
                _log.Info("MappedHealthProviderAvailable", $"Provider {msg.Provider} snapshot - Requestor: {msg.RequestorId}");
                
                PublishProviderSnapshot(msg);
            });

            Receive<MappedHealthProviderSensorsValue>(msg =>
            {
                _log.Info("MappedHealthProviderSensorsValue", $"Provider: {msg.ProviderID} - Metrics: {msg.Sensors.Count()}");
                // Readings are forwarded only for providers already tracked and currently RUNNING;
                // an unknown id or any other state drops the whole batch.
                if (_providersState.TryGetValue(msg.ProviderID, out var providerstate))
                {
                    if (!providerstate.Equals(BelraRoHealthProviderState.RUNNING)) return;
                }
                else return;
                // Each reading is re-sent to Self as its own message and is processed after
                // whatever is already queued; if a CancelProvision is queued first, these arrive
                // in Disconnected and end in Unhandled.
                msg.Sensors.ForEach(metric => Self.Tell(new MappedHealthProviderSensorValue(msg.ProviderID, new HealthProviderActiveSensor(metric.Value.Name, metric.Value.Rating, metric.Value.Value))));
            });

            Receive<MappedHealthProviderSensorValue>(msg =>
            {
                _log.Info("MappedHealthProviderSensorValue", $"Provider: {msg.ProviderID} - Metric: {msg.Sensor.Name} - Value: {msg.Sensor.Value} - Rating: {msg.Sensor.Rating}");

                PublishMetricReading(msg);
            });

            Receive<MappedHealthProviderState>(msg =>
            {
                _log.Info("MappedHealthProviderState", $"Provider: {msg.ProviderID} - State: {msg.State} - Ping: {msg.Ping}");

                // State updates for providers never seen in a snapshot are ignored, so a
                // provider's first entry always comes from PublishProviderSnapshot.
                if (!_providersState.ContainsKey(msg.ProviderID)) return;
                PublishPingAndState(msg);
                
            });
        }

        /// <summary>
        /// The device id and topic are stored before the snapshot request so replies, handled by
        /// Connected, build operations for this device and topic.
        /// </summary>
        private void RequestFullSnapshots(FinishProvision msg)
        {
            _deviceId = msg.DeviceId;
            _modifyTopicPublish = msg.TopicPublish;
            Become(Connected);
            _mediator.Tell(new Publish("MapHealthProvidersAvailable", new MapHealthProvidersAvailable(_requesterId)));
        }

        /// <summary>
        /// Fresh dictionaries replace the old ones, then Become swaps the connected handlers back
        /// out.
        /// </summary>
        private void ResetSelfState()
        {
            _modifyTopicPublish = string.Empty;
            _deviceId = string.Empty;
            _providersState = new Dictionary<string, BelraRoHealthProviderState>();
            _providersStateNeedAvailable = new Dictionary<string, bool>();
            Become(Disconnected);
        }
        private void PublishProviderSnapshot(MappedHealthProviderAvailable msg)
        {
            // An error snapshot only records the provider as DOWN, adding it if new, and publishes
            // nothing; for a known provider the change result is ignored here.
            if (msg.Details.IsError)
            {
                UpdateProviderState(msg.Provider, BelraRoHealthProviderState.DOWN);
            }
            else
            {
                // First snapshot for a provider: record its reported state and publish the full
                // provider feature.
                if (!_providersState.ContainsKey(msg.Provider))
                {
                    UpdateProviderState(msg.Provider, msg.Details.Ok.State);
                    IOperationDetails _providerOperation = CreateOperationForDeviceHealthProvider(msg);
                    if (_providerOperation != null)
                        _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(_providerOperation)));
                }
                else
                {
                    // Known providers are republished only when flagged after leaving DOWN, and
                    // their snapshot state is not written back. Example: X goes RUNNING, DOWN,
                    // RUNNING via state messages; the second change flags X and re-requests
                    // snapshots, and X's next snapshot lands here once, removing the flag.
                    if (_providersStateNeedAvailable.ContainsKey(msg.Provider))
                    {
                        _providersStateNeedAvailable.Remove(msg.Provider);
                        IOperationDetails _operationName = CreateOperationForDeviceHealthProvider(msg);
                        if (_operationName != null)
                            _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(_operationName)));
                    }
                }
            }

        }

        /// <summary>
        /// A failed twin lookup yields null, so the reading is dropped after the error is logged.
        /// </summary>
        private void PublishMetricReading(MappedHealthProviderSensorValue msg)
        {
            var value = CreateOperationForDeviceHealthActiveSensor(msg);
            if (value != null)
                _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(value)));
        }

        /// <summary>
        /// Up to two operations share one ModifyCommand: the last ping always, and the state only
        /// when UpdateProviderState reports a change. Example: RUNNING then RUNNING sends only the
        /// ping; RUNNING then DOWN sends ping and state.
        /// </summary>
        private void PublishPingAndState(MappedHealthProviderState msg)
        {
            IList<IOperationDetails> operationList = new List<IOperationDetails>();

            var ping = CreateOperationForDeviceHealthLastPing(msg);
            if (ping != null)
                operationList.Add(ping);

            if (UpdateProviderState(msg.ProviderID, msg.State))
            {
                ping = CreateOperationForDeviceHealthState(msg);
                if (ping != null)
                    operationList.Add(ping);
            }

            // Nothing is published when both twin lookups failed.
            if (!operationList.IsNullOrEmpty())
                 _mediator.Tell(new Publish("ModifyCommand", new ModifyCommand(operationList.ToArray())));
        }

        /// <summary>
        /// The four CreateOperation methods share one pattern: build a DTO, ask the twin actor, log
        /// and return null on an error response, otherwise wrap the payload with the topic from
        /// FinishProvision.
        /// </summary>
        private IOperationDetails CreateOperationForDeviceHealthProvider(MappedHealthProviderAvailable msg)
        {
            var _dto = ConvertToDittoProviderDTO(msg.Provider, msg.Details.Ok);
            var _response = GetDeviceHealthProviderThing(_dto);
            if (_response.Response.IsError)
            {
                _log.Error("Error Getting Device Health Provider <" + msg.Provider + ">.");
                return null;
            }
            return new OperationDetails(_modifyTopicPublish, _response.Response.Ok.Payload);
        }

        private IOperationDetails CreateOperationForDeviceHealthActiveSensor(MappedHealthProviderSensorValue msg)
        {
            var dto = ConvertToDittoActiveSensorProviderDTO(msg);
            var _response = GetDeviceHealthActiveSensorThing(dto);
            if (_response.Response.IsError)
            {
                _log.Error("Error Getting Device Health Active Sensor.");
                return null;
            }
            return new OperationDetails(_modifyTopicPublish, _response.Response.Ok.Payload);
        }

        private IOperationDetails CreateOperationForDeviceHealthLastPing(MappedHealthProviderState msg)
        {
            var _dto = ConvertToDittoProviderPingDTO(msg);
            var _response = GetDeviceHealthProviderLastPingThing(_dto);
            if (_response.Response.IsError)
            {
                _log.Error("Error Getting Device Health Last Ping.");
                return null;
            }
            return new OperationDetails(_modifyTopicPublish, _response.Response.Ok.Payload);
        }

        private IOperationDetails CreateOperationForDeviceHealthState(MappedHealthProviderState msg)
        {
            var _dto = ConvertToDittoProviderStateDTO(msg);
            var _response = GetDeviceHealthProviderStateThing(_dto);
            if (_response.Response.IsError)
            {
                _log.Error("Error Getting Device Health State.");
                return null;
            }
            return new OperationDetails(_modifyTopicPublish, _response.Response.Ok.Payload);
        }

        /// <summary>
        /// Resolves the twin actor by path under /user in this actor system only when none was
        /// injected; the selection is kept for later calls.
        /// </summary>
        private void InitDigitalTwinInfo()
        {
            if (_infoDigitalTwinActor == null)
                _infoDigitalTwinActor = Context.System.ActorSelection("akka://" + Context.System.Name + "/user/DigitalTwinInfo");
        }


        /// <summary>
        /// Each Get method blocks the actor on the Ask until a reply or the 10-second timeout, so
        /// no other message is processed meanwhile; the command is always MODIFY for the current
        /// device id.
        /// </summary>
        private MappedDeviceHealthFeature GetDeviceHealthProviderThing(HealthProviderDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor.Ask<MappedDeviceHealthFeature>(new MapDeviceHealthFeature(_deviceId, dto, DittoCommand.MODIFY), _timeout).GetAwaiter().GetResult();
        }

        private MappedDeviceHealthActiveSensorProperty GetDeviceHealthActiveSensorThing(ActiveSensorProviderDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor.Ask<MappedDeviceHealthActiveSensorProperty>(new MapDeviceHealthActiveSensorProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout).GetAwaiter().GetResult();
        }
        private MappedDeviceHealthLastPingProperty GetDeviceHealthProviderLastPingThing(ProviderPingDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor.Ask<MappedDeviceHealthLastPingProperty>(new MapDeviceHealthLastPingProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout).GetAwaiter().GetResult();
        }

        private MappedDeviceHealthStateProperty GetDeviceHealthProviderStateThing(ProviderStateDetails dto)
        {
            InitDigitalTwinInfo();
            return _infoDigitalTwinActor.Ask<MappedDeviceHealthStateProperty>(new MapDeviceHealthStateProperty(_deviceId, dto, DittoCommand.MODIFY), _timeout).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies the provider summary into the twin DTO, keeping sensor keys unchanged, using the
        /// state's Name, and leaving spaces in the provider id.
        /// </summary>
        private HealthProviderDetails ConvertToDittoProviderDTO(string provider, IHealthProviderSummary providerInfo)
        {
            IDictionary<string, IActiveSensorDetails> activeSensors = new Dictionary<string, IActiveSensorDetails>();

            providerInfo.ActiveSensors.ForEach(sensor => activeSensors.Add(sensor.Key, new ActiveSensorDetails(sensor.Value.Name, sensor.Value.Value, sensor.Value.Rating)));

            IDictionary<string, IAvailableSensorDetails> avaialbleSensors = new Dictionary<string, IAvailableSensorDetails>();

            providerInfo.AvailableSensors.ForEach(sensor => avaialbleSensors.Add(sensor.Key, new AvailableSensorDetails(sensor.Value.Name, sensor.Value.Unit, sensor.Value.UpdateInterval, sensor.Value.Category)));

            return new HealthProviderDetails(provider, providerInfo.State.Name, providerInfo.LastPing, providerInfo.UpdateInterval, new ActiveSensorsDetails(activeSensors), new AvailableSensorsDetails(avaialbleSensors));
        }

        private ActiveSensorProviderDetails ConvertToDittoActiveSensorProviderDTO(MappedHealthProviderSensorValue metricInfo)
        {
            return new ActiveSensorProviderDetails(metricInfo.ProviderID, metricInfo.Sensor.Name, metricInfo.Sensor.Value, metricInfo.Sensor.Rating);
        }

        private ProviderPingDetails ConvertToDittoProviderPingDTO(MappedHealthProviderState pingInfo)
        {
            // Spaces are stripped from the provider id for ping and state DTOs, so "Disk Health"
            // becomes "DiskHealth"; the snapshot and sensor DTOs keep the id as received.
            return new ProviderPingDetails(pingInfo.ProviderID.Replace(" ",""), pingInfo.Ping);
        }

        private ProviderStateDetails ConvertToDittoProviderStateDTO(MappedHealthProviderState stateInfo)
        {
            return new ProviderStateDetails(stateInfo.ProviderID.Replace(" ", ""), stateInfo.State.Name);
        }

        /// <summary>
        /// Returns true when the provider is new or its state changed, false when unchanged. A
        /// change away from DOWN also flags the provider and re-requests snapshots unless already
        /// flagged, so flapping before the snapshot arrives sends only one request.
        /// </summary>
        private bool UpdateProviderState(string provider, BelraRoHealthProviderState state)
        {
            if (_providersState.TryGetValue(provider, out var oldState))
            {
                if (!oldState.Equals(state))
                {
                    _providersState.Remove(provider);
                    _providersState.Add(provider, state);
                    if (oldState.Equals(BelraRoHealthProviderState.DOWN) && !_providersStateNeedAvailable.ContainsKey(provider))
                    {
                        _providersStateNeedAvailable.Add(provider, true);
                        _mediator.Tell(new Publish("MapHealthProvidersAvailable", new MapHealthProvidersAvailable(_requesterId)));
                    }
                    return true;
                }
                return false;
            }
            else
            {
                // New providers start with whatever state they arrive with, including DOWN from an
                // error snapshot, and get no recovery flag.
                _providersState.Add(provider, state);
                return true;
            }
        }    
    }
}
