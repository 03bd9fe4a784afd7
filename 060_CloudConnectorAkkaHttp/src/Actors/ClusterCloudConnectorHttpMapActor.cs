/*
 * Routes cloud-connector commands from cluster pub-sub topics to short-lived worker actors and
 * republishes their results as events. PreStart subscribes through the DistributedPubSub mediator
 * to the command topics and to HttpRequestExecuted, and PostStop unsubscribes from them. A command
 * creates one worker per RequesterId and is forwarded to it. The worker answers with an
 * HttpRequest, which is published on the HttpRequest topic, and the execution result that comes
 * back is routed to the worker by CorrelationId. When the worker replies with an event, that
 * worker is stopped and removed, and the event is published on its event topic.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation.Akka;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Commands;
using Ixdalin.Http.Akka.Messages.Events;
using CloudConnector.Akka.Configurations;
using CloudConnector.Akka.Http.Services.Contract;
using static CloudConnector.Akka.Configurations.CloudConnectorAkka;
using static Ixdalin.Foundation.ObjectExtensions;
using CloudConnector.Akka.Messages.Commands;
using CloudConnector.Akka.Messages.Events;

namespace CloudConnector.Akka.Http.Actors
{
    /// <summary>
    /// Topics Commands and Events are defined in the class CloudConnectorAkka.cs
    /// </summary>
    internal class ClusterCloudConnectorHttpMapActor : ReceiveActor
    {
        public const string NAME = "ClusterCloudConnectorHttpMapActor";
        private readonly ILogging _log;
        private readonly IActorRef _mediator;
        private readonly ICloudConnectorActorHttpFactory _actorFactory;
        /// <summary>
        /// Pending workers keyed by the RequesterId of the command that created them. An entry
        /// lives from CreateWorker until the matching event passes through PublicEvent. Only this
        /// actor's handlers touch it, one message at a time, so no locking is involved.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// Topics joined in PreStart and left in PostStop. Only commands and HTTP results arrive by
        /// topic. Result events arrive as direct replies from workers, so no event topic is listed
        /// here.
        /// </summary>
        private readonly string[] _topicsSubscribe =
        {
            "HttpRequestExecuted",

            // From CloudConnectorAkka.cs
            Topics.Commands.RegisterDevice,
            Topics.Commands.UnregisterDevice,
            Topics.Commands.FetchRegistrationStatus,
            Topics.Commands.FetchConnectionStatus,
            Topics.Commands.MapRegistrationInfo
        };

        public ClusterCloudConnectorHttpMapActor(ICloudConnectorActorHttpFactory actorFactory)
        {
            _actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
            // Subscribe and Publish sent to the mediator work cluster-wide: a message published on
            // a topic reaches every actor on any node that subscribed to it.
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            _log = new Logging(NAME, Context.GetLogger<SerilogLoggingAdapter>());
            _workers = new Dictionary<Guid, IActorRef>();
            // Installs the Ready handlers before any message is processed; the actor switches to
            // no other behaviour.
            Become(Ready);
        }

        public static Props CreateProps(ICloudConnectorActorHttpFactory actorFactory)
        {
            return Props.Create<ClusterCloudConnectorHttpMapActor>(actorFactory);
        }

        /// <summary>
        /// A message with no matching handler is only logged, by type name, at debug level.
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
            // Each command/event pair below follows one pattern. The command starts a worker
            // through CreateWorker, and the event the worker sends back goes to PublicEvent, which
            // needs the same RequesterId to find and stop that worker.
            Receive<RegisterDevice>(
                msg =>
                {
                    CreateWorker(msg, msg.RequesterId, nameof(RegisterDevice));
                }
            );
            Receive<DeviceRegistered>(
                msg =>
                {
                    PublicEvent(msg, msg.RequesterId, nameof(DeviceRegistered));
                }
            );

            Receive<UnregisterDevice>(
                msg =>
                {
                    CreateWorker(msg, msg.RequesterId, nameof(UnregisterDevice));
                }
            );
            Receive<DeviceUnregistered>(
                msg =>
                {
                    PublicEvent(msg, msg.RequesterId, nameof(DeviceUnregistered));
                }
            );

            Receive<FetchRegistrationStatus>(
                msg =>
                {
                    CreateWorker(msg, msg.RequesterId, nameof(FetchRegistrationStatus));
                }
            );
            Receive<RegistrationStatusUpdated>(
                msg =>
                {
                    PublicEvent(msg, msg.RequesterId, nameof(RegistrationStatusUpdated));
                }
            );

            Receive<FetchConnectionStatus>(
                msg =>
                {
                    CreateWorker(msg, msg.RequesterId, nameof(FetchConnectionStatus));
                }
            );
            Receive<ConnectionStatusUpdated>(
                msg =>
                {
                    PublicEvent(msg, msg.RequesterId, nameof(ConnectionStatusUpdated));
                }
            );

            Receive<MapRegistrationInfo>(
                msg =>
                {
                    CreateWorker(msg, msg.RequesterId, nameof(MapRegistrationInfo));
                }
            );
            Receive<RegistrationInfoMapped>(
                msg =>
                {
                    PublicEvent(msg, msg.RequesterId, nameof(RegistrationInfoMapped));
                }
            );

            // A worker's outgoing HTTP request arrives here because the worker replies to its
            // sender, which is this actor. It is published unchanged on the HttpRequest topic for
            // whichever actor executes requests.
            Receive<HttpRequest>(
                msg => _mediator.Tell(new Publish("HttpRequest", msg))
            );

            Receive<HttpRequestExecuted>(
                msg =>
                {
                    // Workers are stored under RequesterId, so a result reaches a worker only when
                    // its CorrelationId equals that id. Results matching no pending worker are
                    // dropped silently.
                    if (_workers.TryGetValue(msg.CorrelationId, out var worker))
                    {
                        // Telling from inside a handler makes this actor the sender, so the
                        // worker's reply event comes back here.
                        worker.Tell(msg);
                    }
                }
            );
        }

        /// <summary>
        /// If a worker for this RequesterId is still pending, the new command is dropped, not
        /// queued or passed to that worker. Otherwise the command type name picks the worker kind;
        /// for example, nameof(FetchConnectionStatus) gives ConnectionMapActor.NAME. The factory
        /// then creates a fresh worker, and the command is sent to it with this actor as sender.
        /// </summary>
        private void CreateWorker<T>(T msg, Guid requesterId, string msgType)
        {
            if (_workers.ContainsKey(requesterId))
            {
                return;
            }

            var actorName = GetProperActorName(msgType);
            var worker = _actorFactory.CreateActor(actorName, Context);
            _workers.Add(requesterId, worker);
            worker.Tell(msg);
        }

        /// <summary>
        /// An event is published only when a pending worker matches its RequesterId; otherwise it
        /// is ignored. The worker is stopped and removed first, so a later command with the same
        /// RequesterId starts a new worker. For example, nameof(ConnectionStatusUpdated) is
        /// published on Topics.Events.ConnectionStatusUpdated.
        /// </summary>
        private void PublicEvent<T>(T msg, Guid requesterId, string msgType)
        {
            if (_workers.TryGetValue(requesterId, out var worker))
            {
                Context.Stop(worker);
                _workers.Remove(requesterId);

                var topicClusterActorName = GetTopicActorName(msgType);
                _mediator.Tell(new Publish(topicClusterActorName, msg));
            }
        }

        /// <summary>
        /// Maps a command type name to the actor name the factory switches on. Each of the five
        /// commands handled in Ready has its own arm.
        /// </summary>
        private string GetProperActorName(string msgType)
        {
            return msgType switch
            {
                nameof(RegisterDevice) => RegisterMapActor.NAME,
                nameof(UnregisterDevice) => UnregisterMapActor.NAME,
                nameof(FetchRegistrationStatus) => RegistrationMapActor.NAME,
                nameof(FetchConnectionStatus) => ConnectionMapActor.NAME,
                nameof(MapRegistrationInfo) => RegistrationInfoMapActor.NAME,
                _ => string.Empty
            };
        }

        /// <summary>
        /// Maps an event type name to its cluster topic. Each of the five events handled in Ready
        /// has its own arm.
        /// </summary>
        private string GetTopicActorName(string msgType)
        {
            return msgType switch
            {
                nameof(DeviceRegistered) => Topics.Events.DeviceRegistered,
                nameof(DeviceUnregistered) => Topics.Events.DeviceUnregistered,
                nameof(RegistrationStatusUpdated) => Topics.Events.RegistrationStatusUpdated,
                nameof(ConnectionStatusUpdated) => Topics.Events.ConnectionStatusUpdated,
                nameof(RegistrationInfoMapped) => Topics.Events.RegistrationInfoMapped,
                _ => string.Empty
            };
        }
    }
}
