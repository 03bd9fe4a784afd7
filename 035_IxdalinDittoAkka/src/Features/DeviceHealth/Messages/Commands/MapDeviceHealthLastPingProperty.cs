/*
 * Command record that carries a ping string with the base command fields; a null ping throws
 * ArgumentNullException, so Ping is never null once the record is built.
 */
namespace Ixdalin.Ditto.Akka.Features.DeviceHealth.Messages.Commands;

using System;
using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

public record MapDeviceHealthLastPingProperty : MapToDittoWithProviderId
{
    public MapDeviceHealthLastPingProperty(Guid correlationId, string thingId, DittoCommand command,
        string? providerId, string? ping) : base(correlationId, thingId,
        command, providerId)
    {
        ArgumentNullException.ThrowIfNull(ping, nameof(ping));
        Ping = ping;
    }

    public string? Ping { get; }
}
