using Akka.Actor;

namespace Ixdalin.SelreDor.SDK.Services.Contract
{
    /// <summary>
    /// Same shape as ISelreDorPeerToPeerHandler, but registered as a separate singleton.
    /// </summary>
    public interface ISelreDorSubscriptionHandler
    {
        ICanTell GetSelreDorActor(IUntypedActorContext context);

        void PublishMessage(IUntypedActorContext context, object message, IActorRef Sender);
    }
}
