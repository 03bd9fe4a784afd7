/*
 * Routes HTTP-backed cloud-connector commands to short-lived worker actors, one per correlation
 * id. A command picked up from a cluster pub-sub topic starts a worker whose name is chosen by the
 * command type, and the command is forwarded to it. HTTP results that arrive on the local event
 * stream are passed to the worker holding the same correlation id. When the worker's result event
 * arrives, the worker is stopped, its entry is dropped, and the event is published on its own
 * topic through the cluster mediator. The `_workers` map is the only state tying these steps
 * together.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Event;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Connection.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.Register.Messages.Events;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Commands;
using Ixdalin.CloudConnector.Akka.Features.RemoteInfo.Messages.Events;
using Ixdalin.CloudConnector.Akka.Http.Services.Contract;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Events;

namespace CloudConnector.Akka.Http.Actors
{
    public partial class CloudConnectorHTTPMapper : ReceiveActor
    {
        public const string Name = "CloudConnectorHTTPMapper";

        private readonly ILoggingAdapter _log;
        private readonly IActorRef _mediator;
        private readonly ICloudConnectorActorHttpFactory _actorFactory;
        /// <summary>
        /// Keyed by `CorrelationId`: `CreateWorker` adds an entry, `PublicEvent` removes it, and
        /// the HTTP result handlers only read it.
        /// </summary>
        private readonly IDictionary<Guid, IActorRef> _workers;

        /// <summary>
        /// The event stream matches subscribers by message type, so these entries are `Type` values
        /// rather than topic names.
        /// </summary>
        private readonly Type[] _eventStreamTopics = new Type[]
        {
            HttpRequestExecuted.TOPIC,
            HttpRequestSequenceExecuted.TOPIC
        };

        /// <summary>
        /// Subscribing to these string topics on the mediator makes this actor a receiver of the
        /// commands sent to them across the cluster.
        /// </summary>
        private readonly string[] _topicsSubscribe = new string[]
        {
            CreateDeviceCertificate.TOPIC,
            ProvisionDevice.TOPIC,
            UnregisterDevice.TOPIC,
            FetchRegistrationStatus.TOPIC,
            FetchConnectionStatus.TOPIC,
            MapRemoteInfo.TOPIC
        };

        public CloudConnectorHTTPMapper(ICloudConnectorActorHttpFactory actorFactory)
        {
            ArgumentNullException.ThrowIfNull(actorFactory, nameof(actorFactory));

            _actorFactory = actorFactory;

            _log = Context.GetLogger();
            _mediator = DistributedPubSub.Get(Context.System)
                .Mediator;
            _workers = new Dictionary<Guid, IActorRef>();

            Become(Ready);
        }

        public static Props CreateProps(ICloudConnectorActorHttpFactory actorFactory)
        {
            return Props.Create<CloudConnectorHTTPMapper>(actorFactory);
        }

        protected override void PreStart()
        {
            // Both subscription sets are made here and undone in `PostStop`, so they last exactly
            // as long as this actor instance.
            _eventStreamTopics.ForEach(topic => Context.System.EventStream.Subscribe(Self, topic));
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));

            base.PreStart();
        }

        protected override void PostStop()
        {
            _eventStreamTopics.ForEach(topic => Context.System.EventStream.Unsubscribe(Self, topic));
            _topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));

            base.PostStop();
        }

        /// <summary>
        /// If a worker already exists for this id, the second command is dropped without reply, so
        /// only one request per correlation id runs at a time.
        /// </summary>
        private void CreateWorker<T>(T msg, Guid requesterId, string msgType)
        {
            if (_workers.ContainsKey(requesterId))
            {
                return;
            }

            // A type missing from the switch yields an empty string, and that empty string is
            // passed to the factory as the actor name.
            string actorName = GetProperActorName(msgType);
            IActorRef worker = _actorFactory.CreateActor(actorName, Context);

            // This entry is what later HTTP results and the closing event look up, so the worker
            // is only reachable by its correlation id.
            _workers.Add(requesterId, worker);

            // Forward message to worker
            worker.Tell(msg);
        }

        /// <summary>
        /// An event whose id has no worker is ignored and not republished. For a
        /// `ConnectionStatusUpdated` with id X, the worker for X is stopped and removed, and the
        /// event goes out on `ConnectionStatusUpdated.TOPIC`.
        /// </summary>
        private void PublicEvent<T>(T msg, Guid requesterId, string msgType)
        {
            if (!_workers.TryGetValue(requesterId, out var worker))
            {
                return;
            }

            Context.Stop(worker);
            // Removing the entry frees the id, so a later command with the same correlation id
            // starts a new worker.
            _workers.Remove(requesterId);

            string topic = GetTopicName(msgType);
            _mediator.Tell(new Publish(topic, msg));
        }

        /// <summary>
        /// Maps a command's type name to the actor name handed to the factory. The connection case
        /// reuses `ConnectionMapper.Name`, which is "ConnectionMapper".
        /// </summary>
        private string GetProperActorName(string msgType) => msgType switch
        {
            nameof(CreateDeviceCertificate) => "CertificateMapper",
            nameof(ProvisionDevice) => "ProvisionMapper",
            nameof(UnregisterDevice) => "UnregisterMapper",
            nameof(FetchRegistrationStatus) => "RegistrationMapper",
            nameof(FetchConnectionStatus) => ConnectionMapper.Name,
            nameof(MapRemoteInfo) => "RemoteInfoMapper",
            _ => string.Empty
        };

        /// <summary>
        /// Maps a result event's type name to that event's own publish topic.
        /// </summary>
        private string GetTopicName(string msgType) => msgType switch
        {
            nameof(DeviceCertificateCreated) => DeviceCertificateCreated.TOPIC,
            nameof(DeviceProvisioned) => DeviceProvisioned.TOPIC,
            nameof(DeviceUnregistered) => DeviceUnregistered.TOPIC,
            nameof(RegistrationStatusUpdated) => RegistrationStatusUpdated.TOPIC,
            nameof(ConnectionStatusUpdated) => ConnectionStatusUpdated.TOPIC,
            nameof(RemoteInfoMapped) => RemoteInfoMapped.TOPIC,
            _ => string.Empty
        };

        /// <summary>
        /// Each command handler keys its worker by the command's `CorrelationId`, and each event
        /// handler looks it up by the event's id, so a worker's result must carry the id of the
        /// command that started it.
        /// </summary>
        private void HandleCreateDeviceCertificate(CreateDeviceCertificate msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(CreateDeviceCertificate));
        }

        private void HandleDeviceCertificateCreated(DeviceCertificateCreated msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(DeviceCertificateCreated));
        }

        private void HandleProvisionDevice(ProvisionDevice msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(ProvisionDevice));
        }

        private void HandleDeviceProvisioned(DeviceProvisioned msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(DeviceProvisioned));
        }

        private void HandleUnregisterDevice(UnregisterDevice msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(UnregisterDevice));
        }

        private void HandleDeviceUnregistered(DeviceUnregistered msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(DeviceUnregistered));
        }

        private void HandleFetchRegistrationStatus(FetchRegistrationStatus msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(FetchRegistrationStatus));
        }

        private void HandleRegistrationStatusUpdated(RegistrationStatusUpdated msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(RegistrationStatusUpdated));
        }

        private void HandleFetchConnectionStatus(FetchConnectionStatus msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(FetchConnectionStatus));
        }

        private void HandleConnectionStatusUpdated(ConnectionStatusUpdated msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(ConnectionStatusUpdated));
        }

        private void HandleMapRemoteInfo(MapRemoteInfo msg)
        {
            CreateWorker(msg, msg.CorrelationId, nameof(MapRemoteInfo));
        }

        private void HandleRemoteInfoMapped(RemoteInfoMapped msg)
        {
            PublicEvent(msg, msg.CorrelationId, nameof(RemoteInfoMapped));
        }

        /// <summary>
        /// Because results arrive by type on the event stream, every executed request in this actor
        /// system reaches here, and those with no matching worker are dropped.
        /// </summary>
        private void HandleHttpRequestExecuted(HttpRequestExecuted msg)
        {
            if (_workers.TryGetValue(msg.CorrelationId, out var worker))
            {
                worker.Tell(msg);
            }
        }

        /// <summary>
        /// Sequence results follow the same rule and go only to the worker registered under their
        /// correlation id.
        /// </summary>
        private void HandleHttpRequestSequenceExecuted(HttpRequestSequenceExecuted msg)
        {
            if (_workers.TryGetValue(msg.CorrelationId, out var worker))
            {
                worker.Tell(msg);
            }
        }
    }
}
