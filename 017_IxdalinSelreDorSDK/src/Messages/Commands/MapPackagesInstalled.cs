/*
 * Command holding only a requester id and a timeout; the shorter constructors default these to 30
 * seconds and a new Guid.
 */
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record MapPackagesInstalled(Guid RequesterId, TimeSpan Timeout) : ICommandTimeout
{
    public MapPackagesInstalled(Guid requesterId) : this(requesterId, TimeSpan.FromSeconds(30))
    {}

    public MapPackagesInstalled(TimeSpan timeout) : this(Guid.NewGuid(), timeout) 
    {}

    public MapPackagesInstalled() : this(Guid.NewGuid(), TimeSpan.FromSeconds(30)) 
    {}
}
