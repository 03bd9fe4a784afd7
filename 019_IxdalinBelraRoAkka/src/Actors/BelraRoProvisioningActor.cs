/*
 * Tracks one device through a Disconnected, Connected and Provisioned cycle. It is driven by
 * ConnectionLost, ConnectionUpdated and Provisioned events that arrive over the Akka cluster
 * pub/sub mediator. The raw byte content of each event is decoded by the map actor through a
 * blocking Ask with a 10 second timeout, so each handler finishes its mapping before the next
 * message is processed. A "True" connection request publishes RequestIdentifier. The Provisioned
 * reply yields device-specific topics and publishes FinishProvision. A disconnect after
 * provisioning publishes CancelProvision. Become swaps the whole set of handlers, so a message the
 * current state does not register only reaches Unhandled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.BelraRo.Akka.Messages.Queries;

// ReSharper disable once CheckNamespace
namespace Ixdalin.BelraRo.Akka.Actors
{
    public class BelraRoProvisioningActor : ReceiveActor
    {
        public const string Name = "BelraRoProvisioningActor";

        private readonly ILogging _log;

        private readonly IActorRef _mediator;

        private readonly TimeSpan _timeout;

        /// <summary>
        /// Filled from the Provisioned content in BuildCommandAndModifyTopics and set back to empty
        /// by ResetActorState.
        /// </summary>
        private string _deviceId;

        /// <summary>
        /// The command topic with its device id placeholder already replaced; ForgetIdentification
        /// needs it to publish CancelProvision.
        /// </summary>
        private string _commandsTopicSubscribe;

        /// <summary>
        /// Stays null unless the injecting constructor sets it; MapActor then resolves it on first
        /// use.
        /// </summary>
        private ICanTell _provisioningMapActor;

        private ICanTell MapActor
        {
            get
            {
                if (_provisioningMapActor == null)
                {
                    _provisioningMapActor = SystemActors.ProvisioningInfoActor(Context);
                }

                return _provisioningMapActor;
            }
        }

        /// <summary>
        /// Type names double as topic names, so publishers must use the same nameof strings; the
        /// same list drives both Subscribe and Unsubscribe.
        /// </summary>
        private readonly IEnumerable<string> topicsSubscribe = new List<string>
        {
            nameof(ConnectionLost), nameof(ConnectionUpdated), nameof(Provisioned)
        };

        public BelraRoProvisioningActor()
        {
            _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
            _mediator = DistributedPubSub.Get(Context.System).Mediator;
            // Applies to each Ask in GetConnectionInfo, GetRequestInfo and GetProvisioningInfo.
            _timeout = TimeSpan.FromSeconds(10);

            // Installs the Disconnected handlers; without a Become here the actor would register
            // no Receive handlers at all.
            ResetActorState();
        }

        /// <summary>
        /// Runs this() first, so logger, mediator, timeout and the Disconnected state exist before
        /// the injected map actor replaces lazy lookup.
        /// </summary>
        public BelraRoProvisioningActor(ICanTell provisioningMapActor)
            : this()
        {
            _provisioningMapActor = provisioningMapActor;
        }

        public static Props CreateProps()
        {
            return Props.Create<BelraRoProvisioningActor>();
        }

        public static Props CreateProps(ICanTell provisioningMapActor)
        {
            return Props.Create<BelraRoProvisioningActor>(provisioningMapActor);
        }

        /// <summary>
        /// Does not call base, so a message the current state rejects, such as Provisioned while
        /// Disconnected, is only logged and then dropped.
        /// </summary>
        protected override void Unhandled(object message)
        {
            _log.Debug(message.GetType().Name, "Message Unhandle");
        }

        protected override void PreStart()
        {
            _log.Debug("Started.");
            topicsSubscribe.ForEach(topic => _mediator.Tell(new Subscribe(topic, Self)));
            base.PreStart();
        }

        protected override void PostStop()
        {
            _log.Debug("Stopped.");
            topicsSubscribe.ForEach(topic => _mediator.Tell(new Unsubscribe(topic, Self)));
            base.PostStop();
        }

        /// <summary>
        /// Only ConnectionUpdated is registered here; ConnectionLost and Provisioned fall to
        /// Unhandled.
        /// </summary>
        private void Disconnected()
        {
            Receive<ConnectionUpdated>(msg =>
            {
                _log.Info(nameof(ConnectionUpdated), nameof(Disconnected), $"Length: {msg.Content.Length}");
                HandleConnectionUpdatedWhenDisconnected(msg);
            });
        }

        /// <summary>
        /// ConnectionLost here only resets, with no CancelProvision, because no command topic has
        /// been built yet.
        /// </summary>
        private void Connected()
        {
            Receive<ConnectionLost>(msg =>
            {
                _log.Info(nameof(ConnectionLost), nameof(Connected), string.Empty);
                ResetActorState();
            });

            Receive<ConnectionUpdated>(msg =>
            {
                _log.Info(nameof(ConnectionUpdated), nameof(Connected), $"Length: {msg.Content.Length}");
                HandleConnectionUpdatedWhenConnected(msg);
            });

            // Provisioned is registered only in this state, so an identity that arrives before a
            // "True" connection, or a second one after provisioning, is dropped.
            Receive<Provisioned>(msg =>
            {
                _log.Info(nameof(Provisioned), $"CommandTopic: {msg.CommandsTopicSubscribe} - ModifyTopic: {msg.ModifiyTopicPublish} - Length: {msg.Content.Length}");
                BuildCommandAndModifyTopics(msg);
            });
        }

        /// <summary>
        /// Provisioned is not registered here, so later Provisioned messages are ignored until a
        /// reset.
        /// </summary>
        private void Provisioned()
        {
            Receive<ConnectionLost>(msg =>
            {
                _log.Info(nameof(ConnectionLost), nameof(Provisioned), string.Empty);
                ForgetIdentification();
            });

            Receive<ConnectionUpdated>(msg =>
            {
                _log.Info(nameof(ConnectionUpdated), nameof(Provisioned), $"Length: {msg.Content.Length}");
                HandleConnectionUpdatedWhenProvisioned(msg);
            });
        }

        /// <summary>
        /// Invalid content or "False" leaves the actor Disconnected; only "True" starts
        /// provisioning.
        /// </summary>
        private void HandleConnectionUpdatedWhenDisconnected(ConnectionUpdated msg)
        {
            if (!TryGetConnectedValue(msg.Content, out var connectedValue))
            {
                _log.Debug("Connected Value Invalid - Already Disconnected.");
                return;
            }

            if (connectedValue.Equals(ProvisioningInfo.Connection.ConnectedValue.Disconnected))
            {
                _log.Debug("Already Disconnected.");
                return;
            }

            _log.Info("====================================================================================================================================================== START PROVISION ");
            // The switch comes before the request is published, so the Provisioned answer is
            // handled by the Connected handlers.
            Become(Connected);
            RequestIdentification();
        }

        /// <summary>
        /// A repeated "True" while waiting publishes RequestIdentifier again; "False" returns to
        /// Disconnected without cancelling anything.
        /// </summary>
        private void HandleConnectionUpdatedWhenConnected(ConnectionUpdated msg)
        {
            if (!TryGetConnectedValue(msg.Content, out var connectedValue))
            {
                _log.Debug("Connected Value Invalid - Connected.");
                return;
            }

            if (connectedValue.Equals(ProvisioningInfo.Connection.ConnectedValue.Disconnected))
            {
                _log.Debug("Disconnecting.");
                ResetActorState();
                return;
            }

            _log.Debug("Already Connected.");
            RequestIdentification();
        }

        /// <summary>
        /// A "True" here changes nothing; only "False" or ConnectionLost publishes CancelProvision
        /// and resets.
        /// </summary>
        private void HandleConnectionUpdatedWhenProvisioned(ConnectionUpdated msg)
        {
            if (!TryGetConnectedValue(msg.Content, out var connectedValue))
            {
                _log.Debug("Connected Value Invalid - Provisioned.");
                return;
            }

            if (connectedValue.Equals(ProvisioningInfo.Connection.ConnectedValue.Disconnected))
            {
                _log.Debug("Disconnecting.");
                ForgetIdentification();
                return;
            }

            _log.Debug("Already Provisioned.");
        }

        /// <summary>
        /// An empty device id aborts and keeps the actor Connected, waiting for another
        /// Provisioned. An empty tenant id only logs a warning and removes the tenant placeholder.
        /// For example, with deviceId "d1", tenantId "t1" and ModifiyTopicPublish
        /// "mod/{tenantId}/{deviceId}", the result is "mod/t1/d1".
        /// </summary>
        private void BuildCommandAndModifyTopics(Provisioned msg)
        {
            var provisionInfo = GetProvisioningInfo(msg.Content, new[] { ProvisioningInfo.Provision.Key.DeviceId, ProvisioningInfo.Provision.Key.TenantId });

            _deviceId = GetValue(provisionInfo.Info, ProvisioningInfo.Provision.Key.DeviceId);
            if (string.IsNullOrEmpty(_deviceId))
            {
                _log.Error("Device ID empty");
                return;
            }

            var tenantId = GetValue(provisionInfo.Info, ProvisioningInfo.Provision.Key.TenantId);
            if (string.IsNullOrEmpty(tenantId))
            {
                _log.Warning("Tenant ID empty");
                // GetValue can return null; this turns it into empty text, so Replace simply
                // deletes the {tenantId} placeholder.
                tenantId = string.Empty;
            }

            // The escaped braces in the interpolated string yield the literal placeholder
            // "{deviceId}", e.g. "cmd/{deviceId}" becomes "cmd/d1".
            _commandsTopicSubscribe = msg.CommandsTopicSubscribe.Replace($"{{{ProvisioningInfo.Provision.Key.DeviceId}}}", _deviceId);
            var modifiyTopicPublish = msg.ModifiyTopicPublish.Replace($"{{{ProvisioningInfo.Provision.Key.TenantId}}}", tenantId).Replace($"{{{ProvisioningInfo.Provision.Key.DeviceId}}}", _deviceId);

            // The switch to Provisioned comes before FinishProvision is published, and it happens
            // only once both topics are built.
            Become(Provisioned);
            var finishProvision = new FinishProvision(_deviceId, _commandsTopicSubscribe, modifiyTopicPublish);
            _mediator.Tell(new Publish(nameof(FinishProvision), finishProvision));
            _log.Info("====================================================================================================================================================== PROVISION FINISH");
        }

        /// <summary>
        /// Returns true only for exactly "True" or "False"; a missing key or a mapping error gives
        /// null, which IsValid rejects.
        /// </summary>
        private bool TryGetConnectedValue(byte[] content, out string connectedValue)
        {
            var connectionInfo = GetConnectionInfo(content, new[] { ProvisioningInfo.Connection.Key.Connected });
            connectedValue = GetValue(connectionInfo.Info, ProvisioningInfo.Connection.Key.Connected);
            return ProvisioningInfo.Connection.ConnectedValue.IsValid(connectedValue);
        }

        /// <summary>
        /// When the map service reports an error, nothing is published and the state stays
        /// Connected, so a later "True" retries.
        /// </summary>
        private void RequestIdentification()
        {
            var requestPayload = GetRequestInfo().Info;
            if (requestPayload.IsError)
            {
                _log.Error(" Error Getting Request.");
                return;
            }

            _mediator.Tell(new Publish(nameof(RequestIdentifier), new RequestIdentifier(requestPayload.Ok)));
        }

        private void ForgetIdentification()
        {
            // The topic must be read before ResetActorState, because the reset empties both
            // _commandsTopicSubscribe and _deviceId.
            var subscribeTopic = _commandsTopicSubscribe.Replace($"{{{ProvisioningInfo.Provision.Key.DeviceId}}}", _deviceId);
            ResetActorState();
            _mediator.Tell(new Publish(nameof(CancelProvision), new CancelProvision(subscribeTopic)));
        }

        /// <summary>
        /// Shared by every path back to the start: explicit disconnects, ConnectionLost and the
        /// constructor.
        /// </summary>
        private void ResetActorState()
        {
            _commandsTopicSubscribe = string.Empty;
            _deviceId = string.Empty;

            Become(Disconnected);
        }

        /// <summary>
        /// Blocks this actor's thread until the map actor replies or the timeout elapses;
        /// GetRequestInfo and GetProvisioningInfo work the same way.
        /// </summary>
        private MappedConnectionInfo GetConnectionInfo(byte[] content, IReadOnlyCollection<string> keys)
        {
            var mappedConnectionInfo =
                MapActor.Ask<MappedConnectionInfo>(new MapConnectionInfo(content: content, keys: keys), _timeout);

            return mappedConnectionInfo.GetAwaiter().GetResult();
        }

        private MappedRequestPayload GetRequestInfo()
        {
            var mappedRequestPayload =
                MapActor.Ask<MappedRequestPayload>(new MapRequestPayload(), _timeout);

            return mappedRequestPayload.GetAwaiter().GetResult();
        }

        private MappedProvisioningInfo GetProvisioningInfo(byte[] content, IReadOnlyCollection<string> keys)
        {
            var mappedProvisioningInfo =
                MapActor.Ask<MappedProvisioningInfo>(new MapProvisioningInfo(content: content, keys: keys), _timeout);

            return mappedProvisioningInfo.GetAwaiter().GetResult();
        }

        /// <summary>
        /// A missing key or an error result is logged and turned into the default value, which
        /// callers test with IsNullOrEmpty.
        /// </summary>
        private string GetValue(Result<IReadOnlyDictionary<string, object>, Exception> info, string key)
        {
            var value = GetKeyValue(info, key);
            if (value.IsNone)
            {
                _log.Error("key does not exist: " + key);
            }

            return value.ValueOrDefault();
        }

        /// <summary>
        /// A string is returned as is. A string array yields its first element, e.g.
        /// ["True","False"] gives "True". An empty array, any other type, an absent key or an error
        /// result gives None.
        /// </summary>
        private Opt<string> GetKeyValue(Result<IReadOnlyDictionary<string, object>, Exception> result, string key)
        {
            if (result.IsError)
            {
                return Opt.None<string>();
            }

            if (!result.Ok.TryGetValue(key, out var value))
            {
                return Opt.None<string>();
            }

            return value switch
            {
                string str => str,
                string[] strArray => strArray.Length == 0 ? Opt.None<string>() : Opt.Some(strArray.First()),
                _ => Opt.None<string>()
            };
        }
    }
}
