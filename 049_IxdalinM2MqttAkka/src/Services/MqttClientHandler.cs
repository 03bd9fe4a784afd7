using Ixdalin.M2Mqtt.Akka.Configurations;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Services.Contract;
using uPLibrary.Networking.M2Mqtt;

namespace Ixdalin.M2Mqtt.Akka.Services;

/// <summary>
/// The actual M2Mqtt Client Handler Service.
/// </summary>
public class MqttClientHandler : Contract.IMqttClientService
{
    /// <summary>
    /// The Mqtt Client of the M2Mqtt library.
    /// </summary>
    private MqttClient? _mqttClient;

    /// <summary>
    /// Initialize instance of a M2Mqtt Client
    /// </summary>
    /// <param name="options">The Configuration Options</param>
    public void InitMqttClient(MqttClientOptions options) => _mqttClient = new MqttClient(options.BrokerURI);

    /// <summary>
    /// Start the Client and connect to the Broker.
    /// </summary>
    /// <param name="msg">The MqttConnect message</param>
    /// <returns>A flag indicating if the operation was successful or not.</returns>
    public bool ConnectToBroker(MqttConnect msg)
    {
        // InitMqttClient must run first, because every member dereferences _mqttClient with the
        // null-forgiving operator. The value returned by Connect is discarded.
        Connect(msg.ClientId, msg.UserName, msg.Password);

        // Success is taken from IsConnected after the call, not from the value Connect returned.
        return MqttClientIsConnected();
    }

    /// <summary>
    /// Disconnect from the Client
    /// </summary>
    /// <returns>A flag indicating if the operation was successful or not.</returns>
    public bool DisconnectFromBroker()
    {
        _mqttClient!.Disconnect();

        // The result is true when the client no longer reports itself as connected after
        // Disconnect.
        return !MqttClientIsConnected();
    }

    /// <summary>
    /// Check to see if the client is connected
    /// </summary>
    /// <returns>A flag indicating whether the client is connected or not.</returns>
    public bool MqttClientIsConnected() => _mqttClient!.IsConnected;

    /// <summary>
    /// Publish a message to a specific topic on the MQTT Broker.
    /// </summary>
    /// <param name="msg">The body of the message.</param>
    /// <returns>A flag indicating if the operation was successful or not.</returns>
    public bool PublishMessageOnBroker(MqttPublish msg)
    {
        // When not connected, this returns false without calling the client.
        if (MqttClientIsConnected())
        {
            _mqttClient!.Publish(msg.Topic, msg.Body, msg.QoS, msg.Retain);

            // A true result only means Publish was called; the message id it returns is discarded.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Subscribe to multiple topic(s) on the MQTT Broker.
    /// </summary>
    /// <param name="msg">The subscription message together with the topic(s) and QoSes.</param>
    /// <returns>A zero-indexed message number of subscription operation count that is returned from the Server across 
    /// the TCP/IP stack as an acknowledgment that the required message is read at least once by the Subscriber/Publisher.</returns>
    public int SubscribeToBroker(MqttSubscribe msg)
    {
        // A null message returns -1, so callers can tell it apart from a result returned by the
        // client.
        if (msg is null)
        {
            return -1;
        }

        // Topics[i] is subscribed with QoS[i]. Neither this method nor the message types compare
        // the two array lengths.
        return _mqttClient!.Subscribe(msg.Topics, msg.QoS);
    }

    /// <summary>
    /// Unsubscribe to multiple topic(s) on the MQTT Broker.
    /// </summary>
    /// <param name="msg">The unsubscription message together with with the topic(s).</param>
    /// <returns>A zero-indexed message number of subscription operation count that is returned from the Server across 
    /// the TCP/IP stack as an acknowledgment that the required message is read at least once by the Subscriber/Publisher.</returns>
    public int UnsubscribeFromBroker(MqttUnsubscribe msg)
    {
        // A null message returns -1, the same as for subscribe.
        if (msg is null)
        {
            return -1;
        }

        return _mqttClient!.Unsubscribe(msg.Topics);
    }

    /// <summary>
    /// Defines the events that the MQTT Client Handler exposes
    /// </summary>
    /// <param name="OnConnectionClosed">The MQTT Connection Closed event.</param>
    /// <param name="OnMqttMsgPublishReceived">The MQTT Message Published event.</param>
    /// <param name="OnMqttMsgSubscribed">The MQTT Message Subscription event.</param>
    public void RegisterMqttClientEvents(MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
        MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
        MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed)
    {
        // Handlers attach to the current client only. Registering twice makes each event fire
        // twice, and calling InitMqttClient again leaves these handlers on the replaced client.
        _mqttClient!.ConnectionClosed += OnConnectionClosed;
        _mqttClient!.MqttMsgPublishReceived += OnMqttMsgPublishReceived;
        _mqttClient!.MqttMsgSubscribed += OnMqttMsgSubscribed;
    }

    /// <summary>
    /// Detaches the events that the MQTT Client Handler exposes
    /// </summary>
    /// <param name="OnConnectionClosed">The MQTT Connection Closed event.</param>
    /// <param name="OnMqttMsgPublishReceived">The MQTT Message Published event.</param>
    /// <param name="OnMqttMsgSubscribed">The MQTT Message Subscription event.</param>
    public void UnregisterMqttClientEvents(MqttClient.ConnectionClosedEventHandler OnConnectionClosed,
        MqttClient.MqttMsgPublishEventHandler OnMqttMsgPublishReceived,
        MqttClient.MqttMsgSubscribedEventHandler OnMqttMsgSubscribed)
    {
        // Pass the same delegate instances that were registered; removing one that was never added
        // does nothing.
        _mqttClient!.ConnectionClosed -= OnConnectionClosed;
        _mqttClient!.MqttMsgPublishReceived -= OnMqttMsgPublishReceived;
        _mqttClient!.MqttMsgSubscribed -= OnMqttMsgSubscribed;
    }

    /// <summary>
    /// Connects to the Message Broker using the given client id.
    /// </summary>
    /// <param name="clientId">A unique id of the connecting client.</param>
    /// <param name="userName">Credential to read/write access.</param>
    /// <param name="password">Credentials for above provided username.</param>
    /// <returns>A zero-indexed message number of connecting operation count that is returned from the Server across the 
    /// TCP/IP stack as an acknowledgment that the required message is read at least once by the Subscriber/Publisher.</returns>
    private int Connect(string clientId, string? userName, string? password)
    {
        // A null or empty user name selects the overload without credentials, and the password is
        // then ignored.
        return string.IsNullOrEmpty(userName) ? _mqttClient!.Connect(clientId) : _mqttClient!.Connect(clientId, userName, password);
    }
}
