/*
 * Creates actors by name in an actor context or an actor system; the generic
 * CreateAndRegisterActor overload accepts only a context.
 */
using Akka.Actor;

namespace SelreDor.UI.Akka.Services.Contract;

public interface ISelreDorUIAkkaActorFactory
{
    IActorRef CreateActor(string actorName, IUntypedActorContext context);
    IActorRef CreateActor(string actorName, ActorSystem actorSystem);
    IActorRef CreateAndRegisterActor<T>(string actorName, IUntypedActorContext context);
}
