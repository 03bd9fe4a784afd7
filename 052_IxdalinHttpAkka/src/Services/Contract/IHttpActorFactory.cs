namespace Ixdalin.Http.Akka.Services.Contract;

using global::Akka.Actor;
using Ixdalin.Http.Akka.Actors;

/// <summary>
/// <see cref="IHttpActorFactory"/> contract.
/// </summary>
public interface IHttpActorFactory
{
    /// <summary>
    /// Create the specific actor.
    /// </summary>
    /// <param name="actorName">Create the specific actor, <see cref="HttpActor"/> or <see cref="HttpSequenceActor"/> .</param>
    /// <param name="context">Instance of <see cref="IUntypedActorContext"/>.</param>
    /// <returns>Instance of <see cref="IActorRef"/>.</returns>
    IActorRef CreateActor(string actorName, IUntypedActorContext context);
}
