/*
 * Event reporting a provider's state and a ping timestamp. Only the provider is null-checked, by
 * the base; state and ping are stored as given.
 */
using Ixdalin.BelraRo.Akka.Features.Health.Messages.Events.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Events;

public record MappedHealthProviderState : MappedHealthEvent<Guid>
{
    public static readonly string TOPIC = nameof(MappedHealthProviderState);

    private readonly HealthProviderState _providerState;
    private readonly DateTimeOffset _providerPing;

    public MappedHealthProviderState(Guid correlationId, string provider, HealthProviderState state, DateTimeOffset ping) : base(correlationId, provider)
    {
        _providerState = state;
        // The ping keeps its original offset and is not compared against the current time.
        _providerPing = ping;
    }

    public HealthProviderState State => _providerState;
    public DateTimeOffset Ping => _providerPing;
}
