/*
 * Wraps the MQTT client used by the client actor. It covers initialization from options,
 * connecting and disconnecting with a bool result, publishing, and a connection check. Subscribe
 * returns an int, which the actor reads as the number of subscriptions made when it is positive.
 * It also attaches and detaches the three client event handlers; the actor attaches them in
 * PreStart and detaches them in PostStop.
 */
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace Ixdalin.M2Mqtt.Akka.Services
{
	public interface IMqttClientService
	{
		bool ConnectToBroker(MqttConnect msg);

		bool DisconnectFromBroker();

		void InitMqttClient(MqttClientOptions options);

		bool MqttClientIsConnected();

		bool PublishMessageOnBroker(MqttPublish msg);

		void RegisterMqttClientEvents(MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
			MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
			MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed);

		int SubscribeToBroker(MqttSubscribe msg);

		void UnregisterMqttClientEvents(MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
			MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
			MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed);

		int UnsubscribeFromBroker(MqttUnsubscribe msg);
	}
}
