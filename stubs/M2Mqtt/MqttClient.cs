// Stand-in for the M2Mqtt client library's MqttClient (uPLibrary.Networking.M2Mqtt), which NuGet does not serve:
// only the members that 049 calls, each handing the real work on to an MQTTnet client (MQTT 3.1.1 over TCP).
using System.Buffers;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Exceptions;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    /// <summary>
    /// A synchronous MQTT client for one broker host (port 1883). Connect, Publish, Subscribe and Unsubscribe
    /// return when the broker has answered; the events are raised on the network thread.
    /// </summary>
    public class MqttClient
    {
        public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);

        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

        public delegate void MqttMsgSubscribedEventHandler(object sender, MqttMsgSubscribedEventArgs e);

        /// <summary>Raised when an open connection is closed other than by <see cref="Disconnect"/>.</summary>
        public event ConnectionClosedEventHandler ConnectionClosed;

        /// <summary>Raised for every message the broker delivers on a subscribed topic.</summary>
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;

        /// <summary>Raised when the broker has acknowledged a subscription.</summary>
        public event MqttMsgSubscribedEventHandler MqttMsgSubscribed;

        private const int BrokerDefaultPort = 1883;

        private readonly string _brokerHostName;
        private readonly IMqttClient _client;
        private volatile bool _disconnecting;

        public MqttClient(string brokerHostName)
        {
            _brokerHostName = brokerHostName;
            _client = new MqttClientFactory().CreateMqttClient();

            _client.ApplicationMessageReceivedAsync += e =>
            {
                MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(e.ApplicationMessage.Topic, e.ApplicationMessage.Payload.ToArray()));
                return Task.CompletedTask;
            };

            _client.DisconnectedAsync += e =>
            {
                if (e.ClientWasConnected && !_disconnecting)
                {
                    ConnectionClosed?.Invoke(this, EventArgs.Empty);
                }

                return Task.CompletedTask;
            };
        }

        public bool IsConnected => _client.IsConnected;

        /// <summary>Connects without credentials; returns the broker's CONNACK return code (0 = accepted).</summary>
        public byte Connect(string clientId) => Connect(clientId, null, null);

        /// <summary>
        /// Connects with a clean session; returns the broker's CONNACK return code (0 = accepted, 4 = bad user name or
        /// password, 5 = not authorized). A broker that cannot be reached throws <see cref="MqttConnectionException"/>.
        /// </summary>
        public byte Connect(string clientId, string username, string password)
        {
            var builder = new MqttClientOptionsBuilder()
                .WithTcpServer(_brokerHostName, BrokerDefaultPort)
                .WithClientId(clientId)
                .WithProtocolVersion(MqttProtocolVersion.V311)
                .WithCleanSession(true);

            if (username != null)
            {
                builder.WithCredentials(username, password);
            }

            _disconnecting = false;
            try
            {
                MqttClientConnectResult result = _client.ConnectAsync(builder.Build(), CancellationToken.None).GetAwaiter().GetResult();
                return ReturnCode(result.ResultCode);
            }
            catch (Exception ex)
            {
                throw new MqttConnectionException("Exception connecting to the broker", ex);
            }
        }

        public void Disconnect()
        {
            _disconnecting = true;
            Send(() => _client.DisconnectAsync());
        }

        /// <summary>Publishes and returns the message id (0 for QoS 0).</summary>
        public ushort Publish(string topic, byte[] message, byte qosLevel, bool retain)
        {
            var applicationMessage = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(message)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qosLevel)
                .WithRetainFlag(retain)
                .Build();

            MqttClientPublishResult result = Send(() => _client.PublishAsync(applicationMessage, CancellationToken.None));
            return result.PacketIdentifier ?? 0;
        }

        /// <summary>Subscribes topics[i] with qosLevels[i]; returns the message id of the acknowledged request.</summary>
        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            var builder = new MqttClientSubscribeOptionsBuilder();
            for (int i = 0; i < topics.Length; i++)
            {
                builder.WithTopicFilter(topics[i], (MqttQualityOfServiceLevel)qosLevels[i]);
            }

            MqttClientSubscribeResult result = Send(() => _client.SubscribeAsync(builder.Build(), CancellationToken.None));
            MqttMsgSubscribed?.Invoke(this, new MqttMsgSubscribedEventArgs(result.PacketIdentifier));
            return result.PacketIdentifier;
        }

        /// <summary>Unsubscribes the topics; returns the message id of the acknowledged request.</summary>
        public ushort Unsubscribe(string[] topics)
        {
            var builder = new MqttClientUnsubscribeOptionsBuilder();
            foreach (string topic in topics)
            {
                builder.WithTopicFilter(topic);
            }

            MqttClientUnsubscribeResult result = Send(() => _client.UnsubscribeAsync(builder.Build(), CancellationToken.None));
            return result.PacketIdentifier;
        }

        private static void Send(Func<Task> operation) => Send(async () => { await operation(); return true; });

        private static T Send<T>(Func<Task<T>> operation)
        {
            try
            {
                return operation().GetAwaiter().GetResult();
            }
            catch (MQTTnet.Exceptions.MqttCommunicationException ex)
            {
                throw new MqttCommunicationException(ex);
            }
        }

        /// <summary>MQTT 3.1.1 CONNACK return code for the result MQTTnet reports in MQTT 5 terms.</summary>
        private static byte ReturnCode(MqttClientConnectResultCode code) => code switch
        {
            MqttClientConnectResultCode.Success => 0,
            MqttClientConnectResultCode.UnsupportedProtocolVersion => 1,
            MqttClientConnectResultCode.ClientIdentifierNotValid => 2,
            MqttClientConnectResultCode.ServerUnavailable => 3,
            MqttClientConnectResultCode.BadUserNameOrPassword => 4,
            _ => 5
        };
    }
}
