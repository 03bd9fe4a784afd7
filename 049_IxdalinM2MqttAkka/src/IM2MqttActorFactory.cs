/*
 * Creates a named child actor inside the given actor context.
 */
using Akka.Actor;

namespace Ixdalin.M2Mqtt.Akka
{
	public interface IM2MqttActorFactory
	{
		IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
	}
}
