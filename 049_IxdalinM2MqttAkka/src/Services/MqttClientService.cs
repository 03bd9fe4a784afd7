/*
 * Wraps one M2Mqtt MqttClient for the actor layer. InitMqttClient must run first, because every
 * other method uses the client it creates. After that, callers can register event handlers,
 * connect, publish, subscribe and disconnect. Results come back as flags or ints. Connect and
 * disconnect report the connection state after the call, and subscribe and unsubscribe return -1
 * for a null message.
 */
using System;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using uPLibrary.Networking.M2Mqtt;
using static uPLibrary.Networking.M2Mqtt.MqttClient;

namespace Ixdalin.M2Mqtt.Akka.Services
{
  public class MqttClientService : IMqttClientService
  {
    private MqttClient _mqttClient;

    public void InitMqttClient(MqttClientOptions options)
    {
      _mqttClient = new MqttClient(options.BrokerURI!);
    }

    public bool ConnectToBroker(MqttConnect msg)
    {
      // The return code from Connect is discarded, so success is judged only by IsConnected
      // afterwards.
      Connect(msg.ClientId, msg.UserName, msg.Password);

      return MqttClientIsConnected();
    }

    public bool DisconnectFromBroker()
    {
      _mqttClient.Disconnect();

      return MqttClientIsConnected() == false;
    }

    public bool MqttClientIsConnected()
    {
      return _mqttClient.IsConnected;
    }

    public bool PublishMessageOnBroker(MqttPublish msg)
    {
      // When the client is not connected, nothing is sent and false tells the caller the publish
      // was skipped.
      if (!MqttClientIsConnected())
        return false;

      _mqttClient.Publish(msg.Topic, msg.Body, msg.QoS, msg.Retain);

      return true;
    }

    public int SubscribeToBroker(MqttSubscribe? msg)
    {
      if (msg == null)
        return -1;

      // The int returned is the message id M2Mqtt assigns to the subscribe request, so it never
      // collides with the -1 used for a null message.
      return _mqttClient.Subscribe(msg.Topics, msg.QosLevels);
    }

    public int UnsubscribeFromBroker(MqttUnsubscribe? msg)
    {
      if (msg == null)
        return -1;

      return _mqttClient.Unsubscribe(msg.Topics);
    }

    public void RegisterMqttClientEvents(ConnectionClosedEventHandler OnConnectionClosed, MqttMsgPublishEventHandler OnMqttMsgPublishReceived, MqttMsgSubscribedEventHandler OnMqttMsgSubscribed)
    {
      _mqttClient.ConnectionClosed += OnConnectionClosed;
      _mqttClient.MqttMsgPublishReceived += OnMqttMsgPublishReceived;
      _mqttClient.MqttMsgSubscribed += OnMqttMsgSubscribed;
    }

    /// <summary>
    /// Removal only takes effect for delegates equal to the ones passed to
    /// RegisterMqttClientEvents. Otherwise the old handlers stay attached.
    /// </summary>
    public void UnregisterMqttClientEvents(ConnectionClosedEventHandler OnConnectionClosed, MqttMsgPublishEventHandler OnMqttMsgPublishReceived, MqttMsgSubscribedEventHandler OnMqttMsgSubscribed)
    {
      _mqttClient.ConnectionClosed -= OnConnectionClosed;
      _mqttClient.MqttMsgPublishReceived -= OnMqttMsgPublishReceived;
      _mqttClient.MqttMsgSubscribed -= OnMqttMsgSubscribed;
    }

    private int Connect(string clientId, string? userName, string? password)
    {
      // With no user name, the client connects without credentials and any password is ignored.
      if (string.IsNullOrEmpty(userName))
        return _mqttClient.Connect(clientId);

      return _mqttClient.Connect(clientId, userName, password);
    }
  }
}
