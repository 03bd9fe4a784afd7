/*
 * A command carrying a correlation id, which is passed to the MessageIdentifiable base, plus the
 * operation mode string to persist; TOPIC holds its topic name.
 */
using ServiceBus.Akka.Messages.Contract;
using System;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Commands
{
    public record class PersistSystemOperationMode(Guid correlationId, string OperationMode) : MessageIdentifiable<Guid>(correlationId)
    {
        public static readonly string TOPIC = "PersistSystemOperationMode";
    }
}
