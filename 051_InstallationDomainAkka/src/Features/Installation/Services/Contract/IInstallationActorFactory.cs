/*
 * Creates an actor chosen by a name string in the given actor context.
 */
using Akka.Actor;

namespace InstallationDomain.Akka.Features.Installation.Services.Contract;

public interface IInstallationActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
