// Stand-in for M2Mqtt's MqttMsgPublishEventArgs (uPLibrary.Networking.M2Mqtt.Messages): a message the broker delivered.
namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; }

        public byte[] Message { get; }
    }
}
