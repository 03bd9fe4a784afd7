/*
 * A command that holds only a correlation id, and its topic is the record's own name.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Operation.Messages.Commands;

public record MapDIPOperationMode(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(MapDIPOperationMode);
}
