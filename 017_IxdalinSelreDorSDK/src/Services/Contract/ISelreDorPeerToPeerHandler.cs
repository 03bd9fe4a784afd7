/*
 * Contract the mapper actors call with their context to publish commands, naming themselves as
 * sender.
 */
using Akka.Actor;

namespace Ixdalin.SelreDor.SDK.Services.Contract
{
    public interface ISelreDorPeerToPeerHandler
    {
        ICanTell GetSelreDorActor(IUntypedActorContext context);

        void PublishMessage(IUntypedActorContext context, object message, IActorRef Sender);
    }
}
