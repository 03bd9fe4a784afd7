/*
 * Event record that carries raw connection bytes for a correlation Guid; TOPIC equals the type
 * name.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;
using System;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

public record ConnectionUpdated : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = nameof(ConnectionUpdated);

    public ConnectionUpdated(Guid correlationId, byte[] content)
        : base(correlationId)
    {
        // Null content is rejected, so Content is never null.
        ArgumentNullException.ThrowIfNull(content);

        Content = content;
    }

    public byte[] Content { get; }
}
