using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Messages.Events;

/// <summary>
/// Hardware-Drives feature has been mapped.
/// </summary>
/// <param name="CorrelationId">The Id to further track the request.</param>
/// <param name="Outcome">The mapped hardware-drives feature payload.</param>
public record MappedHardwareDrivesFeature : MappedEvent<PayloadDetails, Exception>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MappedHardwareDrivesFeature"/>.
    /// </summary>
    /// <param name="correlationId">The Id to further track the request.</param>
    /// <param name="outcome">The mapped hardware-drives feature payload.</param>
    public MappedHardwareDrivesFeature(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedHardwareDrivesFeature"/>.
    /// </summary>
    /// <param name="correlationId">The Id to further track the request.</param>
    /// <param name="cause">The exception that caused the failure.</param>
    public MappedHardwareDrivesFeature(Guid correlationId, Exception cause) : base(correlationId, cause)
    { }
}
