/*
 * Event record that carries the outcome of mapping a device's hardware details under a Guid
 * correlation id. The outcome is either a DeviceHardwareDetails success or an Exception.
 */
using System;
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Messages.Events.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Events;

public record MappedDeviceHardware : MappedEventResult<Guid, DeviceHardwareDetails, Exception>
{
    public static readonly string TOPIC = "MappedDeviceHardware";
    
    public MappedDeviceHardware(Guid correlationId, Result<DeviceHardwareDetails, Exception> outcome) : base(correlationId, outcome)
    {
    }
    
    /// <summary>
    /// Wraps a bare details value as an Ok result, or an exception as an Error result, and chains
    /// to the primary constructor.
    /// </summary>
    public MappedDeviceHardware(Guid correlationId, DeviceHardwareDetails details) 
        : this(correlationId, Result.Ok<DeviceHardwareDetails>(details))
    {
    }
    
    public MappedDeviceHardware(Guid correlationId, Exception ex) 
        : this(correlationId, Result.Error<DeviceHardwareDetails>(ex))
    {
    }
}
