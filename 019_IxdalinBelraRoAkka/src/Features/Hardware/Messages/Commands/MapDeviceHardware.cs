/*
 * A command record that carries only a correlation id, which it passes unchanged to the
 * MessageIdentifiable base.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Hardware.Messages.Commands;

public record MapDeviceHardware(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = "MapDeviceHardware";
}
