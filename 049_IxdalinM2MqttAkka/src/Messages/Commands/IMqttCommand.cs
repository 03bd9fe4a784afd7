/*
 * Gives MQTT command messages an identifier of a caller-chosen type.
 */
namespace Ixdalin.M2Mqtt.Akka.Messages.Commands
{
	public interface IMqttCommand<TId>
	{
		TId CommandId { get; }
	}
}
