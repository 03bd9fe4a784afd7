/*
 * Contract for creating a named actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.M2Mqtt.Akka.Services.Contract;

public interface IActorFactory
{
    IActorRef CreateActor(string actorName, IUntypedActorContext context);
}
