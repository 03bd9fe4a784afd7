/*
 * Creates a named actor under a given actor context and returns its reference.
 */
using Akka.Actor;

namespace Scoop.Akka;

public interface IScoopActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
