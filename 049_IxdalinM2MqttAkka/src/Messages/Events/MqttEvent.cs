/*
 * Base record for MQTT events that carries the event's own id and the id of the command it
 * answers. Both are set once in the constructor, so a reply can be matched to its command.
 */
using Ixdalin.Foundation.Messaging;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events
{
  public record MqttEvent<TId, TCommandId> : ICommandCorrelation<TCommandId>
  {
    private readonly TId eventId;
    private readonly TCommandId commandCorrelationId;

    public MqttEvent(TId eventId, TCommandId commandCorrelationId)
    {
      this.eventId = eventId;
      this.commandCorrelationId = commandCorrelationId;
    }

    public TId EventId => eventId;

    public TCommandId CommandCorrelationId => commandCorrelationId;
  }
}
