/*
 * Event record for the mapped state property; one constructor takes a PayloadDetails outcome and
 * the other an Exception cause, and each passes its value to the MappedEvent base.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Events;

using System;
using Ixdalin.Ditto.Akka.DTO;
using Ixdalin.Ditto.Akka.Messages.Events.Contract;

public record MappedDeviceHealthStateProperty : MappedEvent<PayloadDetails, Exception>
{
    public MappedDeviceHealthStateProperty(Guid correlationId, PayloadDetails outcome) : base(correlationId, outcome)
    {
    }

    public MappedDeviceHealthStateProperty(Guid correlationId, Exception cause) : base(correlationId, cause)
    {
    }
}
