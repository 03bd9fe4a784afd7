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

  /// <summary>
  /// The older member of MqttConnected: the id of the command it answers is its correlation id.
  /// </summary>
  public partial record MqttConnected : ICommandCorrelation<Guid>
  {
    public Guid CommandCorrelationId => CorrelationId;
  }
}
