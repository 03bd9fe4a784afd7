/*
 * Common contract for commands: each exposes a Guid RequesterId.
 */
using System;

namespace Ixdalin.SelreDor.SDK.Messages.Commands.Interfaces
{
    public interface ICommand
    {
        Guid RequesterId { get; }
    }
}
