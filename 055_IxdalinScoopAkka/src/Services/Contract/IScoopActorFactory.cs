/*
 * Contract for creating a named actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.Scoop.Akka.Services.Contract;

public interface IScoopActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
