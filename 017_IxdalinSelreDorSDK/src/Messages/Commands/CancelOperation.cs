/*
 * Command carrying only a requester id; the parameterless constructor generates a new one.
 */
using Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces;

namespace Ixdalin.SelreDor.SDK.Messages.Commands;

internal record class CancelOperation(Guid RequesterId):ICommand
{
    public CancelOperation():this(Guid.NewGuid())
    {
    }
}
