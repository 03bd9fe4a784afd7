/*
 * Shape of a storage reply: correlation id, success flag, message.
 */
namespace SelreDor.Security.Akka.Actors;

public interface IStorageEvent
{
    Guid CorrelationId { get; }

    bool Success { get; }

    string Message { get; }
}
