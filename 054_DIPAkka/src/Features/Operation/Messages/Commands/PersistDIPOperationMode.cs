/*
 * A command that pairs a correlation id with the operation mode string that is to be persisted.
 */
using System;
using DIP.Akka.Messages.Contract;

namespace DIP.Akka.Features.Operation.Messages.Commands;

public record PersistDIPOperationMode(Guid correlationId, string OperationMode)
    : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(PersistDIPOperationMode);
}
