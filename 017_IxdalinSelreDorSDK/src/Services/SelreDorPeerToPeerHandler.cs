/*
 * Sends messages to the remote PeerToPeerManager actor of the SystemManagement actor system over
 * akka.tcp. Each PublishMessage call builds a fresh ActorSelection and tells it the message.
 */
using Ixdalin.SelreDor.SDK.Services.Contract;
using Akka.Actor;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.SelreDor.SDK.Services;

[ExcludeFromCodeCoverage]
public class SelreDorPeerToPeerHandler : ISelreDorPeerToPeerHandler
{
    private readonly string _address = "localhost";
    
    /// <summary>
    /// With _address set to localhost, this builds a path to port 5373 and /user/PeerToPeerManager.
    /// </summary>
    private string ActorPath(string address) => $"akka.tcp://SystemManagement@{address}:5373/user/PeerToPeerManager";

    public ICanTell GetSelreDorActor(IUntypedActorContext context)
    {
        return context.ActorSelection(ActorPath(_address));
    }

    public void PublishMessage(IUntypedActorContext context, object message, IActorRef Sender)
    {
        var actor = GetSelreDorActor(context);
        // Tell is fire-and-forget, and passing Sender directs replies to that ref. If no actor
        // matches the selection, the message is lost without any error.
        actor.Tell(message, Sender);
    }
}
