using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Hardware.DTO;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;

/// <summary>
/// Represents a mapped device network interfaces event linked to a specific correlation ID.
/// This class contains the outcome of a device network interfaces <see cref="DeviceNetworkInterfaceDetails"/> mapping operation.
/// </summary>
/// <param name="CorrelationId">The ID linking the actual callback message to the actual command sent.</param>
/// <param name="Outcome">The result of the operation.</param>
public record MappedDeviceNetworkInterfaces(Guid CorrelationId, Result<IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>, Exception> Outcome)
    : MappedEventResult<Guid, IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>, Exception>(CorrelationId, Outcome)
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MappedDeviceNetworkInterfaces"/> class when the operation was successful.
    /// </summary>
    /// <param name="correlationId">The ID associated with the operation.</param>
    /// <param name="details">The details of the device network interfaces, wrapped in a result object.</param>
    public MappedDeviceNetworkInterfaces(Guid correlationId, IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails> details)
        : this(correlationId, Result.Ok(details))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedDeviceNetworkInterfaces"/> class when the operation failed.
    /// </summary>
    /// <param name="correlationId">The ID associated with the operation.</param>
    /// <param name="ex">The exception that occurred.</param>
    public MappedDeviceNetworkInterfaces(Guid correlationId, Exception ex)
        : this(correlationId, Result.Error<IReadOnlyDictionary<string, DeviceNetworkInterfaceDetails>>(ex))
    {
    }
}
