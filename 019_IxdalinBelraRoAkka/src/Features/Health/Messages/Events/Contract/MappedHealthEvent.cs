/*
 * Abstract base for mapped health events that adds a required provider name to the correlation id
 * held by MessageIdentifiable.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Features.Health.Messages.Events.Contract;

public abstract record MappedHealthEvent<T> : MessageIdentifiable<T>
{
    private readonly string _provider;

    public MappedHealthEvent(T correlationId, string provider) : base(correlationId)
    {
        // A null provider fails here with ArgumentNullException, so every derived event has a
        // provider.
        ArgumentNullException.ThrowIfNull(provider, nameof(provider));

        _provider = provider.ThrowIfNull();
    }

    public string Provider => _provider;
}
