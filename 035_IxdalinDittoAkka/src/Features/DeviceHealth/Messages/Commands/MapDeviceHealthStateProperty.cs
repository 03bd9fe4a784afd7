/*
 * Carries the state value for the status/state payload built by DeviceHealthFeatureMapper, on top
 * of the base correlation, thing, command and provider fields; a null state throws at
 * construction.
 */
using System;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;

public record MapDeviceHealthStateProperty : MapToDittoWithProviderId
{
    public MapDeviceHealthStateProperty(Guid correlationId, string thingId, DittoCommand command, string providerId,
        string state)
        : base(correlationId, thingId, command, providerId)
    {
        ArgumentNullException.ThrowIfNull(state, nameof(state));
        State = state;
    }

    public string State { get; }
}
