/*
 * Contract for loading and saving requester and subscriber maps, with each method reporting
 * success through its boolean result.
 */
namespace ServiceBus.Akka.Services.Contract;

public interface IDataPersistence
{
  bool TryGetRequesters(out IDictionary<Guid, string> requesters);

  bool SaveRequesters(IDictionary<Guid, string> requesters);

  bool TryGetSubscribers(out IDictionary<string, DateTime> subscribers);

  bool SaveSubscribers(IDictionary<string, DateTime> subscribers);
}
