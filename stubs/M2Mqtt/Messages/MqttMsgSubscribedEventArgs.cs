// Stand-in for M2Mqtt's MqttMsgSubscribedEventArgs (uPLibrary.Networking.M2Mqtt.Messages): a subscription the broker acknowledged.
namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgSubscribedEventArgs : EventArgs
    {
        public MqttMsgSubscribedEventArgs(ushort messageId)
        {
            MessageId = messageId;
        }

        public ushort MessageId { get; }
    }
}
