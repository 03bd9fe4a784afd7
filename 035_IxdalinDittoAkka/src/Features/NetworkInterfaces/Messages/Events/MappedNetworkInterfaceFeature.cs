using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.Messages.Events;

/// <summary>
/// Network interface feature has been mapped.
/// </summary>
/// <param name="correlationId">The Id to further track the request.</param>
/// <param name="outcome">The mapped payload details.</param>
public record MappedNetworkInterfaceFeature : MappedEvent<PayloadDetails, Exception>
{
    /// <summary>
    /// Initialize a new instance of the <see cref="MappedNetworkInterfaceFeature"/>.
    /// </summary>
    /// <param name="correlationId">The Id to further track the request.</param>
    /// <param name="outcome">The mapped payload details.</param>
    public MappedNetworkInterfaceFeature(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    { }

    /// <summary>
    /// Initialize a new instance of the <see cref="MappedNetworkInterfaceFeature"/>.
    /// </summary>
    /// <param name="correlationId">The Id to further track the request.</param>
    /// <param name="error">Thrown error from mapping.</param>
    public MappedNetworkInterfaceFeature(Guid correlationId, Exception error) : base(correlationId, error) //NOSONAR
    { }
}
