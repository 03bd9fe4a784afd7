/*
 * Extends the command contract with a Timeout alongside the inherited RequesterId.
 */
using System;

namespace Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces
{
    public interface ICommandTimeout : ICommand
    {
        TimeSpan Timeout { get; }
    }
}
