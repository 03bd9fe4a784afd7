/*
 * Contract for creating an actor of type T in a context, optionally named and given arguments.
 */
using Akka.Actor;

namespace InstallationDomain.Akka.Features.Hashing.Services.Contract;

public interface IActorFactory
{
    IActorRef CreateActor<T>(IUntypedActorContext context, string? name = null, params object[] parameters)
        where T : ActorBase;
}
