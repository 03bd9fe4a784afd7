/*
 * Contract for creating a named worker actor within a given actor context.
 */
using Akka.Actor;

namespace Ixdalin.WindowsPlatform.Akka;

public interface IWindowsPlatformActorFactory
{
    IActorRef CreateActor(string ActorName, IUntypedActorContext Context);
}
