/*
 * Puts the M2Mqtt client behind methods for setup, connecting, publishing, subscribing and hooking
 * client events. In MqttClientManager, InitMqttClient runs in PreStart before anything else, and
 * the boolean results report whether an operation succeeded.
 */
using Ixdalin.M2Mqtt.Akka.Configurations;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using uPLibrary.Networking.M2Mqtt;

namespace Ixdalin.M2Mqtt.Akka.Services.Contract;

public interface IMqttClientService
{
    bool ConnectToBroker(MqttConnect msg);

    bool DisconnectFromBroker();

    void InitMqttClient(MqttClientOptions options);

    bool MqttClientIsConnected();

    bool PublishMessageOnBroker(MqttPublish msg);

    void RegisterMqttClientEvents(
        MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
        MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
        MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed);

    /// <summary>
    /// MqttClientManager treats a result above zero as a successful subscription and only then
    /// records the subscriber.
    /// </summary>
    int SubscribeToBroker(MqttSubscribe msg);

    void UnregisterMqttClientEvents(
        MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
        MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
        MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed);

    int UnsubscribeFromBroker(MqttUnsubscribe msg);
}
