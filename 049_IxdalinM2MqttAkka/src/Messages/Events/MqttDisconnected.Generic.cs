using Ixdalin.Foundation.Messaging;

namespace Ixdalin.M2Mqtt.Akka.Messages.Events
{

  /// <summary>
  /// Equal ids do not make this equal to MqttConnected, because record equality compares types.
  /// </summary>
  public record MqttDisconnected<TId, TCommandId>(TId EventId, TCommandId CommandCorrelationId) : MqttEvent<TId, TCommandId>(EventId, CommandCorrelationId)
  {
  }

  /// <summary>
  /// The older member of MqttDisconnected: the id of the command it answers is its correlation id.
  /// </summary>
  public partial record MqttDisconnected : ICommandCorrelation<Guid>
  {
    public Guid CommandCorrelationId => CorrelationId;
  }
}
