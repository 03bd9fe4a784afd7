/*
 * Storage event used for error replies; its explicit properties return the constructor values
 * unchanged.
 */
namespace SelreDor.Security.Akka.Actors;

internal record StorageEventError(
    Guid CorrelationId,
    bool Success,
    string Message): IStorageEvent
{
    public Guid CorrelationId { get; } = CorrelationId;

    public bool Success { get; } = Success;

    public string Message { get; } = Message;
}
