/*
 * Creates a named actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.BelraRo.Akka.Services.Contracts;

public interface IActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
