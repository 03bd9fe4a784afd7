/*
 * Event record for the mapped last-ping property; one constructor takes a PayloadDetails outcome
 * and the other an Exception cause, and each passes its value to the MappedEvent base.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;

using System;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

public record MappedDeviceHealthLastPingProperty : MappedEvent<PayloadDetails, Exception>
{
    public MappedDeviceHealthLastPingProperty(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    {
    }

    public MappedDeviceHealthLastPingProperty(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }
}
