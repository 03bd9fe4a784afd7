using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Commands;

/// <summary>
/// Represents a request to map device network interfaces with a correlation ID.
/// </summary>
/// <param name="CorrelationId">The unique ID used to correlate requests.</param>
/// <param name="Timeout">The timeout period for this command.</param>
public record MapDeviceNetworkInterfaces(Guid CorrelationId, TimeSpan Timeout)
    : CommandWithTimeout<Guid>(CorrelationId, Timeout)
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MapDeviceNetworkInterfaces"/> class.
    /// </summary>
    /// <param name="correlationId">The unique ID used to correlate requests.</param>
    public MapDeviceNetworkInterfaces(Guid correlationId)
        : this(correlationId, TimeSpan.FromSeconds(30))
    {
    }
}
