/*
 * Command asking for the operation mode within a timeout; the overloads generate a new requester
 * id, apply a 30-second default timeout, or both.
 */
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record class CollectOperationMode(Guid RequesterId, TimeSpan Timeout) : ICommandTimeout
{
    public CollectOperationMode(TimeSpan Timeout) : this(Guid.NewGuid(), Timeout)
    {

    }

    public CollectOperationMode(Guid requesterId) : this(requesterId, TimeSpan.FromSeconds(30))
    { 
    }

    public CollectOperationMode() : this (Guid.NewGuid(), TimeSpan.FromSeconds(30))
    {
    }
}
