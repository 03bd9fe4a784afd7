/*
 * Command asking for the device to be unregistered. The parameterless form uses a fresh random
 * RequesterId.
 */
namespace CloudConnector.Akka.Messages.Commands;

public record UnregisterDevice(Guid RequesterId)
{
    public UnregisterDevice() : this(RequesterId: Guid.NewGuid()) { }
}
