/*
 * Command message that carries one correlation Guid. The constructor passes it to the base
 * identifiable message and also stores it in this record's own correlationId property.
 */
using System;
using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;

public record MapSystemNetworkInterfaces : MessageIdentifiable<System.Guid>
{
    public MapSystemNetworkInterfaces(
        Guid correlationId) :
        base(correlationId)
    {
        this.correlationId = correlationId;
    }

    public System.Guid correlationId { get; init; }

    public static readonly string TOPIC = "MapSystemNetworkInterfaces";

    /// <summary>
    /// Copies out the local correlationId property, which holds the same value handed to the base.
    /// </summary>
    public void Deconstruct(out System.Guid correlationId)
    {
        correlationId = this.correlationId;
    }
}
