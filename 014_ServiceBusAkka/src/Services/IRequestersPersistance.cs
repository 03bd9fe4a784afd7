using Akka.Actor;
using ServiceBus.Akka.DTO.Interface;

namespace ServiceBus.Akka.Services
{
    /// <summary>
    /// Loads the requester map when the actor is built and stores it after each change.
    /// </summary>
    public interface IRequestersPersistance
    {
        public IDictionary<Guid, (ICanTell, string, IPackageRepresentation?)> GetRequestersPersisted(IUntypedActorContext Context);

        public void PersistRequesters(IDictionary<Guid, (ICanTell, string, IPackageRepresentation?)> requesters);
    }
}
