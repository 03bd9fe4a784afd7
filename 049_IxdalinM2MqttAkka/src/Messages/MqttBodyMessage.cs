/*
 * Topic message with a byte payload. The string constructor stores the text as UTF-8 bytes, so "é"
 * becomes two bytes.
 */
namespace Ixdalin.M2Mqtt.Akka.Messages {

  public record MqttBodyMessage : MqttTopicMessage
  {
    private readonly byte[] body;
    public MqttBodyMessage(string topic, byte[] body) : base(topic)
    {      
      this.body = body;
    }

    public MqttBodyMessage(string topic, string body) : this(topic, System.Text.Encoding.UTF8.GetBytes(body))
    {
    }

    public byte[] Body => body;
  }
}
