/*
 * Connects the cluster's distributed pub-sub mediator to one child MQTT client actor. The
 * constructor creates the child through the factory, sends it a connect command built from the
 * current options, and starts in Disconnected. When an MqttConnected reply arrives, the actor
 * switches to Connected and republishes that event on "MqttHeartbeat". While Connected, broker
 * messages are republished on "MQTTMessage". On MqttDisconnected it returns to Disconnected,
 * republishes the event, and sends the child a fresh connect command. Subscribe and unsubscribe
 * commands are forwarded in both states; publish and disconnect are forwarded only while
 * Connected.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.M2Mqtt.Akka.Messages;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using MqttBodyMessage = Ixdalin.M2Mqtt.Akka.Messages.MqttBodyMessage;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Text;

namespace Ixdalin.M2Mqtt.Akka.Actors
{
	public class ClusterMqttClientActor : ReceiveActor
	{
		public const string Name = "ClusterMqttClientActor";

		private readonly Ixdalin.Foundation.Akka.LogHandler.ILogging _log;
		private readonly IActorRef _mediator;

		private readonly IM2MqttActorFactory _actorFactory;
		private readonly MqttClientOptions _options;
		private IActorRef _mqttClientActor;

		/// <summary>
		/// The child is created on first access with this actor's Context, so it is this actor's
		/// child and falls under the supervisor strategy below. The constructor's first access
		/// guarantees the child exists before any message is handled.
		/// </summary>
		private IActorRef MqttActor
		{
			get
			{
				if (_mqttClientActor == null)
				{
					_mqttClientActor = _actorFactory.CreateActor("MqttClientActor", Context);
				}

				return _mqttClientActor;
			}
		}

		/// <summary>
		/// Mediator topics joined in PreStart and left in PostStop. Commands that other nodes
		/// publish on "MQTT" reach this actor through them.
		/// </summary>
		private readonly IEnumerable<string> topicsSubscribe = new List<string> { "MQTT" };

		public ClusterMqttClientActor(IOptionsMonitor<MqttClientOptions> options, IM2MqttActorFactory actorFactory)
		{
			_actorFactory = actorFactory.ThrowIfNull(nameof(actorFactory));
			_log = new Ixdalin.Foundation.Akka.LogHandler.Logging(ClusterMqttClientActor.Name, Context.GetLogger<SerilogLoggingAdapter>());
			_mediator = DistributedPubSub.Get(Context.System).Mediator;

			_options = options.CurrentValue;

			// The password is stored as bytes and turned back into a string with the platform
			// default encoding. The child answers asynchronously, so the Become that follows is
			// already in effect when the reply arrives.
			MqttActor.Tell(new MqttConnect(_options.ClientID, _options.Username, Encoding.Default.GetString(_options.Password)));
			Become(Disconnected);
		}

		public static Props CreateProps(IOptionsMonitor<MqttClientOptions> options, IM2MqttActorFactory actorFactory)
		{
			return Props.Create<ClusterMqttClientActor>(options, actorFactory);
		}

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

			base.PreStart();
		}

		/// <summary>
		/// With -1 for both limits, restarts are unlimited and have no time window. Connection and
		/// communication failures restart the child, whose PreRestart re-queues the failing
		/// message. Any other exception escalates. The last argument turns off the strategy's own
		/// logging, because the decider logs the failure itself.
		/// </summary>
		protected override SupervisorStrategy SupervisorStrategy()
		{
			return new OneForOneStrategy(-1, -1, ex =>
			{
				if (ex is uPLibrary.Networking.M2Mqtt.Exceptions.MqttConnectionException)
				{
					_log.Error("Connecting to the broker failed - " + ex.InnerException.Message);
					return Directive.Restart;
				}
                else if (ex is uPLibrary.Networking.M2Mqtt.Exceptions.MqttCommunicationException)
                {
                    _log.Error("Connecting to the broker failed - Broker is sleeping MqttCommunicationException");
                    return Directive.Restart;
                }
                else
				{
					return Directive.Escalate;
				}

			}, false);

		}

		#region Behaviors

		// Disconnected
		private void Disconnected()
		{
			Receive<MqttConnect>(msg =>
			{
				_log.Info(nameof(MqttConnect), nameof(Disconnected), msg.ToString());

				MqttActor.Tell(msg);
			});

			// The child replies MqttConnected after a successful connect and after each subscribe
			// or unsubscribe while it is connected. Any of these replies moves this actor to
			// Connected. In Connected the same message is unhandled and is only logged.
			Receive<MqttConnected>(msg =>
			{
				_log.Info(nameof(MqttConnected), nameof(Disconnected), "Connected to MQTT Broker and Become(Connected)");

				PublishHeartbeat(msg);
			});

			// The subscriber is rewritten to Self, so the child delivers matching broker messages
			// here, and the Connected handler republishes them on "MQTTMessage".
			Receive<MqttSelfSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSelfSubscribe), nameof(Disconnected), string.Empty);


				msg.Topics.ForEach(topic =>
				{
					_log.Debug("SelfSubscribe on Topic: " + topic + ".");
				});

				MqttActor.Tell(new MqttSubscribe(Self, msg.Topics, msg.QosLevels));

			});

			Receive<MqttSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSubscribe), nameof(Disconnected), string.Empty);
				msg.Topics.ForEach(topic =>
				{
					_log.Debug($"Subscribe - Subscriber: {msg.Subscriber} - Topic: {topic}.");
				});

				MqttActor.Tell(msg);

			});

			Receive<MqttUnsubscribe>(msg =>
			{
				_log.Info(nameof(MqttUnsubscribe), nameof(Disconnected), string.Empty);
				msg.Topics.ForEach(topic =>
				{
					_log.Debug($"Unsubscribe - Subscriber: {msg.Subscriber} - Topic: {topic}.");
				});

				MqttActor.Tell(msg);

			});
		}

		// Connected
		private void Connected()
		{
			Receive<MqttBodyMessage>(msg =>
			{
				_log.Info(nameof(MqttBodyMessage), nameof(Connected), $"Topic: {msg.Topic} - Length: {msg.Body.Length}");

				PublishMessageReceivedFromBroker(msg);
			});

			Receive<MqttDisconnect>(msg =>
			{
				_log.Info(nameof(MqttDisconnect), nameof(Connected), msg.ToString());

				MqttActor.Tell(msg);
			});

			Receive<MqttDisconnected>(msg =>
			{
				_log.Info(nameof(MqttDisconnected), nameof(Connected), msg.ToString());

				DisconnectAfterConnectionClosed(msg);
			});

			Receive<MqttSelfSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSelfSubscribe), nameof(Connected), string.Empty);


				msg.Topics.ForEach(topic =>
				{
					_log.Debug("SelfSubscribe on Topic: " + topic + ".");
				});

				MqttActor.Tell(new MqttSubscribe(Self, msg.Topics, msg.QosLevels));

			});

			Receive<MqttSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSubscribe), nameof(Connected), string.Empty);
				msg.Topics.ForEach(topic =>
				{
					_log.Debug($"Subscribe - Subscriber: {msg.Subscriber} - Topic: {topic}.");
				});

				MqttActor.Tell(msg);

			});

			Receive<MqttUnsubscribe>(msg =>
			{
				_log.Info(nameof(MqttUnsubscribe), nameof(Connected), string.Empty);
				msg.Topics.ForEach(topic =>
				{
					_log.Debug($"Unsubscribe - Subscriber: {msg.Subscriber} - Topic: {topic}.");
				});

				MqttActor.Tell(msg);

			});

			Receive<MqttPublish>(msg =>
			{
				_log.Info(nameof(MqttPublish), nameof(Connected), $"Topic: {msg.Topic} - Length: {msg.Body.Length}");

				MqttActor.Tell(msg);
			});

		}

		#endregion Behaviors

		#region Internal Methods

		/// <summary>
		/// The state switch comes first, so messages queued after the heartbeat are handled by
		/// Connected.
		/// </summary>
		private void PublishHeartbeat(MqttConnected msg)
		{
			Become(Connected);
			_mediator.Tell(new Publish("MqttHeartbeat", msg));
		}

		private void PublishMessageReceivedFromBroker(MqttBodyMessage msg)
		{
			_mediator.Tell(new Publish("MQTTMessage", msg));
		}

		/// <summary>
		/// Sequence: the state falls back to Disconnected, then the event is forwarded so the child
		/// also leaves Connected. Because the connect is queued after that event, the child handles
		/// the reconnect attempt only once it is back in Disconnected.
		/// </summary>
		private void DisconnectAfterConnectionClosed(MqttDisconnected msg)
		{
			Become(Disconnected);
			_mediator.Tell(new Publish("MqttHeartbeat", msg));

			MqttActor.Tell(msg);
			MqttActor.Tell(new MqttConnect(_options.ClientID, _options.Username, Encoding.Default.GetString(_options.Password)));
		}

		#endregion Internal Methods

	}
}
