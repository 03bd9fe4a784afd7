/*
 * Contract for creating a named actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.CloudConnector.Akka.Http.Services.Contract;

public interface ICloudConnectorActorHttpFactory
{
    IActorRef CreateActor(string actorName, IUntypedActorContext context);
}
