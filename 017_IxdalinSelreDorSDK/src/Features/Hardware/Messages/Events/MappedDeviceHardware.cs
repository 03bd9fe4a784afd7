using Ixdalin.SelreDor.SDK.Features.Hardware.DTO;
using Ixdalin.SelreDor.SDK.Messages.Events.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.SelreDor.SDK.Features.Hardware.Messages.Events;

/// <summary>
/// Represents a mapped device hardware event linked to a specific correlation ID.
/// This class contains the outcome of a device hardware <see cref="DeviceHardwareDetails"/> mapping operation.
/// </summary>
/// <param name="CorrelationId">The ID linking the actual callback message to the actual command sent.</param>
/// <param name="Outcome">The result of the operation.</param>
public record MappedDeviceHardware(Guid CorrelationId, Result<DeviceHardwareDetails, Exception> Outcome)
    : MappedEventResult<Guid, DeviceHardwareDetails, Exception>(CorrelationId, Outcome)
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MappedDeviceHardware"/> class when the operation was successful.
    /// </summary>
    /// <param name="correlationId">The ID associated with the operation.</param>
    /// <param name="details">The details of the device hardware, wrapped in a result object.</param>
    public MappedDeviceHardware(Guid correlationId, DeviceHardwareDetails details)
        : this(correlationId, Result.Ok(details))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedDeviceHardware"/> class when the operation failed.
    /// </summary>
    /// <param name="correlationId">The ID associated with the operation.</param>
    /// <param name="ex">The exception that occurred.</param>
    public MappedDeviceHardware(Guid correlationId, Exception ex)
        : this(correlationId, Result.Error<DeviceHardwareDetails>(ex))
    {
    }
}
