/*
 * Common contract for events: each exposes a Guid RequesterId, as commands do.
 */
using System;

namespace Ixdalin.SelreDor.SDK.Messages.Events.Interfaces
{
    public interface IEvent
    {
        Guid RequesterId { get; }
    }
}
