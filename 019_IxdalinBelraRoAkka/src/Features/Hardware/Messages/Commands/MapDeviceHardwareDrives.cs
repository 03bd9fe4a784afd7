/*
 * A command record that holds just a correlation id, forwarded as is to the MessageIdentifiable
 * base.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;

public record MapDeviceHardwareDrives(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = "MapDeviceHardwareDrives";
}
