/*
 * Creates named actors either under an actor context or at the top level of an actor system.
 */
using Akka.Actor;

namespace CloudConnector.Akka.Http.Services.Contract
{
    internal interface ICloudConnectorActorHttpFactory
    {
        IActorRef CreateActor(string actorName, IUntypedActorContext context);

        IActorRef CreateActor(string actorName, ActorSystem system);
    }
}
