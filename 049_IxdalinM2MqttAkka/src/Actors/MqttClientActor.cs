/*
 * Owns one MQTT client through IMqttClientService, along with a list of actors that receive every
 * incoming broker message. PreStart initializes the client and attaches three event handlers;
 * PostStop detaches them and clears the list. In Disconnected the actor tries connect commands; a
 * success replies MqttConnected and switches to Connected, where publish and disconnect are
 * accepted. Subscribe, unsubscribe and Terminated are handled in both states. The event handlers
 * are called by the client rather than delivered as messages. For that reason the subscriber list
 * is guarded by a lock, and a closed connection is reported to the last connect requester instead
 * of changing state here.
 */
using Akka.Actor;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Ixdalin.M2Mqtt.Akka.Messages;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using MqttBodyMessage = Ixdalin.M2Mqtt.Akka.Messages.MqttBodyMessage;
using Ixdalin.M2Mqtt.Akka.Services;
using System;
using System.Collections.Generic;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace Ixdalin.M2Mqtt.Akka.Actors
{
	public class MqttClientActor : ReceiveActor
	{
		public const string Name = "MqttClientActor";

		private readonly Ixdalin.Foundation.Akka.LogHandler.ILogging _log;
		private readonly MqttClientOptions _options;
		private readonly IMqttClientService _mqttClientService;
		/// <summary>
		/// Each actor appears at most once and is death-watched, so a Terminated message removes
		/// it.
		/// </summary>
		private readonly IList<IActorRef> _subscribers;

		/// <summary>
		/// The sender of the most recent connect command; OnConnectionClosed notifies it. It stays
		/// null until the first connect arrives.
		/// </summary>
		private IActorRef _requestor;

		public MqttClientActor(MqttClientOptions options, IMqttClientService mqttClientService)
		{
			_options = options.ThrowIfNull(nameof(options));
			_mqttClientService = mqttClientService.ThrowIfNull(nameof(mqttClientService));
			_log = new Ixdalin.Foundation.Akka.LogHandler.Logging(MqttClientActor.Name, Context.GetLogger<SerilogLoggingAdapter>());

			_subscribers = new List<IActorRef>();

			Become(Disconnected);
		}

		public static Props CreateProps(MqttClientOptions options, IMqttClientService mqttClientService)
		{
			return Props.Create<MqttClientActor>(options, mqttClientService);
		}

		protected override void Unhandled(object message)
		{
			_log.Debug(message.GetType().Name, "Message Unhandle");
		}

		protected override void PreStart()
		{
			_log.Debug("Started.");

			_mqttClientService.InitMqttClient(_options);
			_mqttClientService.RegisterMqttClientEvents(OnConnectionClosed,
														OnMqttMsgPublishReceived,
														OnMqttMsgSubscribed);
			base.PreStart();
		}

		protected override void PostStop()
		{
			_log.Debug("Stopped.");

			_mqttClientService.UnregisterMqttClientEvents(OnConnectionClosed,
														OnMqttMsgPublishReceived,
														OnMqttMsgSubscribed);
			lock (_subscribers)
			{
				_subscribers.Clear();
			}
			base.PostStop();
		}

		/// <summary>
		/// The message being processed when the failure happened is sent back to the new instance
		/// with its original sender. The new instance starts in Disconnected, so a connect that
		/// failed with a connection exception is retried after the restart.
		/// </summary>
		protected override void PreRestart(Exception reason, object message)
		{
			Self.Tell(message, Sender);
			base.PreRestart(reason, message);
		}

		#region Behaviors

		// Disconnected
		private void Disconnected()
		{
			Receive<MqttConnect>(msg =>
			{
				_log.Info(nameof(MqttConnect), nameof(Disconnected), msg.ToString());

				AttemptConnectToBroker(msg);
			});

			Receive<MqttSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSubscribe), nameof(Disconnected), msg.ToString());

				SubscribeToMqttClient(msg);
			});

			Receive<MqttUnsubscribe>(msg =>
			{
				_log.Info(nameof(MqttUnsubscribe), nameof(Disconnected), msg.ToString());

				UnsubscribeFromMqttClient(msg);
			});
			Receive<Terminated>(msg =>
			{
				_log.Info(nameof(Terminated), nameof(Disconnected), msg.ToString());

				UnwatchSubscriber(msg.ActorRef);
			});

		}

		// Connected
		private void Connected()
		{
			Receive<MqttDisconnect>(msg =>
			{
				_log.Info(nameof(MqttDisconnect), nameof(Connected), msg.ToString());

				DisconnectFromBroker();
			});

			// Only the state changes here. The reconnect comes from the parent, which queues an
			// MqttConnect right after forwarding this event.
			Receive<MqttDisconnected>(msg =>
			{
				_log.Info(nameof(MqttDisconnected), nameof(Connected), msg.ToString());

				// HandleDisconnectEvent
				Become(Disconnected);

			});

			Receive<MqttPublish>(msg =>
			{
				_log.Info(nameof(MqttPublish), nameof(Connected), $"Topic: {msg.Topic} - Length: {msg.Body.Length}");

				PublishMessageOnBroker(msg);
			});

			Receive<MqttSubscribe>(msg =>
			{
				_log.Info(nameof(MqttSubscribe), nameof(Connected), msg.ToString());
				SubscribeToMqttClient(msg);

			});

			Receive<MqttUnsubscribe>(msg =>
			{
				_log.Info(nameof(MqttUnsubscribe), nameof(Connected), msg.ToString());

				UnsubscribeFromMqttClient(msg);

			});

			Receive<Terminated>(msg =>
			{
				_log.Info(nameof(Terminated), nameof(Connected), msg.ToString());

				UnwatchSubscriber(msg.ActorRef);
			});
		}

		#endregion Behaviors

		#region Internal Methods

		// In Disconnected

		private void AttemptConnectToBroker(MqttConnect msg)
		{
			_requestor = Sender;

			// If the call returns false, no reply is sent and the state stays Disconnected.
			if (_mqttClientService.ConnectToBroker(msg))
			{

				// HandleConnectedEvent
				Sender.Tell(new MqttConnected(msg.CommandId));
				Become(Connected);
			}
		}

		// In Connected
		void DisconnectFromBroker()
		{
			if (_mqttClientService.DisconnectFromBroker())
			{

				// HandleDisconnectedEvent
				Become(Disconnected);
			}
		}

		private void SubscribeToMqttClient(MqttSubscribe msg)
		{
			// The returned count decides registration. For example, a count of 2 for an unknown
			// subscriber adds and watches it. A count of 0, or an actor already in the list,
			// leaves the list unchanged.
			var noSubscription = _mqttClientService.SubscribeToBroker(msg);

			if (noSubscription > 0 && !_subscribers.Contains(msg.Subscriber))
			{
				lock (_subscribers)
				{
					_subscribers.Add(msg.Subscriber);
				}

				Context.Watch(msg.Subscriber);
			}

			// A fresh Guid is used because the reply confirms the connection rather than answering
			// a connect command. The parent treats it as a cue to be in Connected.
			if (_mqttClientService.MqttClientIsConnected())
			{
				Sender.Tell(new MqttConnected(Guid.NewGuid()));
			}
		}

		private void UnsubscribeFromMqttClient(MqttUnsubscribe msg)
		{
			// The service's result is ignored, and the subscriber is removed from the list either
			// way.
			_mqttClientService.UnsubscribeFromBroker(msg);

			lock (_subscribers)
			{
				_subscribers.Remove(msg.Subscriber);
			}

			if (_mqttClientService.MqttClientIsConnected())
			{
				Sender.Tell(new MqttConnected(Guid.NewGuid()));
			}
		}

		private void PublishMessageOnBroker(MqttPublish msg)
		{
			_mqttClientService.PublishMessageOnBroker(msg);
		}

		void UnwatchSubscriber(IActorRef subscriber)
		{
			Context.Unwatch(subscriber);

			lock (_subscribers)
			{
				_subscribers.Remove(subscriber);
			}
		}

		#endregion Internal Methods

		#region Event Handles
		private void OnConnectionClosed(object sender, EventArgs e)
		{
			_log.Info("Connection closed.");

			// Guid.Empty marks that no command caused this event.
			_requestor.Tell(new MqttDisconnected(Guid.Empty));
		}

		void OnMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
		{
			_log.Debug("Publish received on topic " + e.Topic + ".");

			lock (_subscribers)
			{
				// Each registered subscriber gets its own message with the topic and the raw
				// payload.
				foreach (var subscriber in _subscribers)
				{
					subscriber.Tell(new MqttBodyMessage(e.Topic, e.Message));
				}
			}
		}

		void OnMqttMsgSubscribed(object sender, MqttMsgSubscribedEventArgs e)
		{
			_log.Debug($"Subscribe received, message id: {e.MessageId}.");
		}


		#endregion Event Handles
	}
}
