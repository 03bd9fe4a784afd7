/*
 * A command that carries a correlation id and a reboot delay in seconds, which as a ushort ranges
 * from 0 to 65535.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Operation.Messages.Commands;

public record DIPRebootCommand(Guid correlationId, ushort SecondsDelay) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(DIPRebootCommand);
}
