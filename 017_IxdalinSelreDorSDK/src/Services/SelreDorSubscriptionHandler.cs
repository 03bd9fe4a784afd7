/*
 * Sends messages to the remote SubscriptionManager actor of the SystemManagement actor system over
 * akka.tcp. Each PublishMessage call builds a fresh ActorSelection and tells it the message.
 */
using Ixdalin.SelreDor.SDK.Services.Contract;
using Akka.Actor;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.SelreDor.SDK.Services;

[ExcludeFromCodeCoverage]
public class SelreDorSubscriptionHandler : ISelreDorSubscriptionHandler
{
    private readonly string _address = "localhost";
    
    /// <summary>
    /// With _address set to localhost, this builds a path to port 5373 and
    /// /user/SubscriptionManager.
    /// </summary>
    private string ActorPath(string address) => $"akka.tcp://SystemManagement@{address}:5373/user/SubscriptionManager";

    public ICanTell GetSelreDorActor(IUntypedActorContext context)
    {
        return context.ActorSelection(ActorPath(_address));
    }

    public void PublishMessage(IUntypedActorContext context, object message, IActorRef Sender)
    {
        var actor = GetSelreDorActor(context);
        // Tell does not wait for an answer, and the given Sender receives any reply. An unmatched
        // selection drops the message without raising an error.
        actor.Tell(message, Sender);
    }
}
