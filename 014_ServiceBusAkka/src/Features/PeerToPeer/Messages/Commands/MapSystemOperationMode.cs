/*
 * A command carrying only a correlation id, which is passed to the MessageIdentifiable base; TOPIC
 * holds its topic name.
 */
using ServiceBus.Akka.Messages.Contract;
using System;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Commands
{
    public record class MapSystemOperationMode(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
    {
        public static readonly string TOPIC = "MapSystemOperationMode";
    }
}
