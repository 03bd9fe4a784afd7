/*
 * Creates child actors by name under a given context: the ProcessActor name yields a new
 * ProcessActor child, and any other name yields ActorRefs.Nobody instead of throwing.
 */
using Akka.Actor;
using Ixdalin.Foundation.Akka.Actors;
using Ixdalin.Scoop.Akka.Services.Contract;

namespace Ixdalin.Scoop.Akka.Services
{
    public class ScoopActorFactory : IScoopActorFactory
    {
        public IActorRef CreateActor(string ActorName, IUntypedActorContext Context)
        {
            IActorRef result;
            if (ActorName == nameof(ProcessActor))
                result = Context.ActorOf(ProcessActor.Props);
            else
                result = ActorRefs.Nobody;

            return result;
        }
    }
}
