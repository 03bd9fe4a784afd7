/*
 * Creates child actors by name in the given context; "ProcessActor" is the only recognized name,
 * and any other name yields Nobody.Instance instead of an exception.
 */
namespace Scoop.Akka;

using global::Akka.Actor;
using Ixdalin.Foundation.Akka.Actors;

public class ScoopActorFactory : IScoopActorFactory
{
    public IActorRef CreateActor(string ActorName, IUntypedActorContext Context) =>
        ActorName switch
        {
            "ProcessActor" => this.CreateProcessActor(Context),
            _ => Nobody.Instance,
        };

    private IActorRef CreateProcessActor(IUntypedActorContext context)
        => context.ActorOf(ProcessActor.Props);
}
