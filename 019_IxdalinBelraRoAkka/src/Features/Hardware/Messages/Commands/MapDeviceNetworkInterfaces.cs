/*
 * A command record whose only data is a correlation id, handed directly to the MessageIdentifiable
 * base.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;

public record MapDeviceNetworkInterfaces(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = "MapDeviceNetworkInterfaces";
}
