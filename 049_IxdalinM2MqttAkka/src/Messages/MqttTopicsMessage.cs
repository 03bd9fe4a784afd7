/*
 * Record holding a list of MQTT topics, checked with ThrowIfNull at construction, whose printed
 * form lists each topic with its index.
 */
using System.Text;
using Ixdalin.Foundation;

namespace Ixdalin.M2Mqtt.Akka.Messages
{

  public record MqttTopicsMessage
  {
    private readonly string[] topics;
    public MqttTopicsMessage(string[] topics)
    {
      Topics = topics.ThrowIfNull(nameof(Topics));
    }

    public string[] Topics
    {
      get => topics;
      init => topics = value;
    }

    protected virtual bool PrintMembers(StringBuilder stringBuilder)
    {
      for (int index = 0; index < Topics.Length; index++)
      {
        stringBuilder.Append($"Topic[{index}] = {Topics[index]}");

        // A separator follows every entry but the last, so topics "a" and "b" print as "Topic[0] =
        // a, Topic[1] = b".
        if (!Topics.Length.Equals(index + 1))
          stringBuilder.Append(", ");
      }

      return true;
    }
  }
}
