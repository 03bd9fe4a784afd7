/*
 * A command that holds only a correlation id. TOPIC comes from nameof, so renaming the record
 * changes the topic string.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Operation.Messages.Commands;

public record MapDIPOperationStatus(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(MapDIPOperationStatus);
}
