// Stand-in for M2Mqtt's MqttCommunicationException (uPLibrary.Networking.M2Mqtt.Exceptions): a request to the broker failed.
namespace uPLibrary.Networking.M2Mqtt.Exceptions
{
    public class MqttCommunicationException : Exception
    {
        public MqttCommunicationException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
