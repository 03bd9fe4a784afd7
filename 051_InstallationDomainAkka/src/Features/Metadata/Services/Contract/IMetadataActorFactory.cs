/*
 * Creates a metadata actor chosen by name in the given actor context.
 */
using Akka.Actor;

namespace InstallationDomain.Akka.Features.Metadata.Services.Contract;

public interface IMetadataActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
