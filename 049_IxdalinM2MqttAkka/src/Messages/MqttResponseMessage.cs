/*
 * Topic message carrying a response payload as bytes. A string body is stored in UTF-8, so "abc"
 * becomes three bytes.
 */
namespace Ixdalin.M2Mqtt.Akka.Messages {

  public record MqttResponseMessage : MqttTopicMessage
  {
    private readonly byte[] body;

    public MqttResponseMessage(string topic, byte[] body) : base(topic)
    {
      this.body = body;
    }

    public MqttResponseMessage(string topic, string body) : this(topic, System.Text.Encoding.UTF8.GetBytes(body))
    {
    }

    public byte[] Body => body;
  }
}
