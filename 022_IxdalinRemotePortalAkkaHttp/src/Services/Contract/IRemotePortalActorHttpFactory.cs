/*
 * Contract for creating a named actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.RemotePortal.Akka.Http.Services.Contract
{
    public interface IRemotePortalActorHttpFactory
    {
        IActorRef CreateActor(string actorName, IUntypedActorContext context);
    }
}
