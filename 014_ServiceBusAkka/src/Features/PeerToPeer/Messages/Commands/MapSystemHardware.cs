/*
 * Command message that carries a correlation Guid. The constructor hands it to the base message
 * and also keeps it in this record's own correlationId property.
 */
using System;
using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;

public record MapSystemHardware : MessageIdentifiable<System.Guid>
{
    public MapSystemHardware(
        Guid correlationId) :
        base(correlationId)
    {
        this.correlationId = correlationId;
    }

    public System.Guid correlationId { get; init; }

    public static readonly string TOPIC = "MapSystemHardware";

    /// <summary>
    /// Reads the local correlationId property, which the constructor set to the value passed to the
    /// base.
    /// </summary>
    public void Deconstruct(out System.Guid correlationId)
    {
        correlationId = this.correlationId;
    }
}
