/*
 * Base record for messages bound to one MQTT topic, checked with ThrowIfNullOrEmpty at
 * construction.
 */
using Ixdalin.Foundation;

namespace Ixdalin.M2Mqtt.Akka.Messages
{

  public record MqttTopicMessage
  {
    private readonly string topic;

    public MqttTopicMessage(string topic)
    {
      this.topic = topic.ThrowIfNullOrEmpty(nameof(topic));
    }

    public string Topic => topic;
  }
}
