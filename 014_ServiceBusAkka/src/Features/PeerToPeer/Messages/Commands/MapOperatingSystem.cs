/*
 * Command message that carries only a correlation Guid, which the base identifiable message
 * stores. Its TOPIC string names the command.
 */
using System;
using ServiceBus.Akka.Messages.Contract;

namespace ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;

public sealed record MapOperatingSystem : MessageIdentifiable<System.Guid>
{
    public static readonly string TOPIC = "MapOperatingSystem";

    public MapOperatingSystem(Guid CorrelationId) : base(CorrelationId)
    {
    }

    /// <summary>
    /// Enables positional syntax such as var (id) = message, copying out the base CorrelationId.
    /// </summary>
    public void Deconstruct(out Guid CorrelationId)
    {
        CorrelationId = this.CorrelationId;
    }
}
