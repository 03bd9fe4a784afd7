/*
 * Command carrying just a requester id and a timeout; when either is omitted, the timeout becomes
 * 30 seconds and the requester id a new Guid.
 */
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record MapSystemHardwareDetails(Guid RequesterId, TimeSpan Timeout) : ICommandTimeout
{
    public MapSystemHardwareDetails(Guid requesterId) : this(requesterId, TimeSpan.FromSeconds(30))
    {}

    public MapSystemHardwareDetails(TimeSpan timeout) : this(Guid.NewGuid(), timeout) 
    {}

    public MapSystemHardwareDetails() : this(Guid.NewGuid(), TimeSpan.FromSeconds(30)) 
    {}
}
