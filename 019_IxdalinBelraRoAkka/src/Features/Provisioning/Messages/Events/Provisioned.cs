/*
 * Event announcing a finished provisioning with its result as raw bytes, published under TOPIC;
 * null content throws ArgumentNullException, and Content returns the stored array itself.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;


namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

public record Provisioned : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = "Provisioned";
    private readonly byte[] _content;

    public Provisioned(Guid correlationId, byte[] content) : base(correlationId) => _content = content ?? throw new ArgumentNullException(nameof(content));
    public byte[] Content => _content;
}
