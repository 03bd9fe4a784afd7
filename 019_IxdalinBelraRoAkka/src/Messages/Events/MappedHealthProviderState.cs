/*
 * Immutable event reporting a provider's state together with the timestamp held in Ping; the
 * constructor copies all three values without checks.
 */
namespace Ixdalin.BelraRo.Akka.Messages.Events;
using System;

public record MappedHealthProviderState
{
    private readonly string _providerID;
    private readonly BelraRoHealthProviderState _state;
    private readonly DateTimeOffset _ping;

    public MappedHealthProviderState(
        string providerID,
        BelraRoHealthProviderState state,
        DateTimeOffset ping)
    {
        _providerID = providerID;
        _state = state;
        // Ping is a DateTimeOffset, so the offset from UTC is kept along with the instant.
        _ping = ping;
    }

    public string ProviderID
    {
        get { return _providerID; }
    }

    public BelraRoHealthProviderState State
    {
        get { return _state; }
    }

    public DateTimeOffset Ping
    {
        get { return _ping; }
    }
}
