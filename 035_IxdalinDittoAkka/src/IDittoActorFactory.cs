/*
 * Contract for creating a named actor inside the given actor context.
 */
using Akka.Actor;

namespace Ixdalin.Ditto.Akka
{
    public interface IDittoActorFactory
    {
        IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
    }
}
