/*
 * Base record for MQTT commands that holds an id of any type, fixed at construction, as CommandId.
 */
using Ixdalin.Foundation.Messaging;

namespace Ixdalin.M2Mqtt.Akka.Messages.Commands
{
  public abstract record MqttCommand<TId> : IMqttCommand<TId>
  {
    private readonly TId commandId;
    public MqttCommand(TId commandId)
    {
      this.commandId = commandId;
    }

    public TId CommandId => commandId;
  }
}
