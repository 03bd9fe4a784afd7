/*
 * Contract for creating actors by name inside a given actor context, with an overload that also
 * takes a retry count.
 */
using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka.Services.Contract;

public interface IActorFactory
{
    #region Actions

    IActorRef CreateActor(string actorName, IUntypedActorContext context);
    IActorRef CreateActor(string actorName, IUntypedActorContext context, int retries);

    #endregion
}
