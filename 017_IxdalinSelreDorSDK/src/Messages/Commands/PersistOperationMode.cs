/*
 * Command carrying an operation mode string with a requester id and a timeout; the shorter
 * constructors default the timeout to 30 seconds and the requester id to a new Guid.
 */
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

public record PersistOperationMode(Guid RequesterId, TimeSpan Timeout, string OperationMode) : ICommandTimeout
{
    public PersistOperationMode(TimeSpan Timeout, string operationMode) : this(Guid.NewGuid(), Timeout, operationMode) 
    {}

    public PersistOperationMode(Guid requesterId, string operationMode) : this(requesterId, TimeSpan.FromSeconds(30), operationMode)
    {}
    
    public PersistOperationMode(string operationMode) : this(Guid.NewGuid(), TimeSpan.FromSeconds(30), operationMode) 
    {}
}
