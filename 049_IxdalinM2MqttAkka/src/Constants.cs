/*
 * Groups string constants naming MQTT-related topics under Constants.Topic.
 */
namespace Ixdalin.M2Mqtt.Akka;

public struct Constants
{
    public struct Topic
    {
        public const string Mqtt = "MQTT";
        public const string MqttMessage = "MQTTMessage";
        public const string MqttHeartbeat = "MqttHeartbeat";
    }
}
