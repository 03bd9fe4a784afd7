/*
 * Creates notification actors by name, under either an actor context or an actor system.
 */
using Akka.Actor;

namespace SelreDor.UI.Akka.Features.Notification.Services.Contract;

public interface INotificationActorFactory
{
    IActorRef CreateActor(string actorName, IUntypedActorContext context);
    IActorRef CreateActor(string actorName, ActorSystem actorSystem);
}
