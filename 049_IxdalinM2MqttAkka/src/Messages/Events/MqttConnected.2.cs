using Ixdalin.Foundation.Messaging;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events
{

  /// <summary>
  /// Adds no members; it differs from other events only by its type, which record equality
  /// compares.
  /// </summary>
  public record MqttConnected<TId, TCommandId>(TId EventId, TCommandId CommandCorrelationId) : MqttEvent<TId, TCommandId>(EventId, CommandCorrelationId)
  {
  }
}
