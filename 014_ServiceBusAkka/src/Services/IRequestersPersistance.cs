/*
 * Loads and saves the actor's requester map, keyed by requester id, holding the reply target, its
 * path text and an optional package; the actor saves after every change.
 */
using Akka.Actor;
using ServiceBus.Akka.DTO.Interface;

namespace ServiceBus.Akka.Services
{
    public interface IRequestersPersistance
    {
        public IDictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation? package)> GetRequestersPersisted(IUntypedActorContext Context);

        public void PersistRequesters(IDictionary<Guid, (ICanTell requester, string actorPath, IPackageRepresentation? package)> requesters);
    }
}
