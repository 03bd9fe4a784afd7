/*
 * Resolves an actor reference from a name string within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.Ditto.Akka.Services.Contract
{
    public interface IActorFactory
    {
        IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
    }
}
