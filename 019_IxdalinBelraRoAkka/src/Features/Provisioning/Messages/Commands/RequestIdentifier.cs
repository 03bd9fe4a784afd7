/*
 * Command asking for an identifier, carrying raw bytes under a correlation id and published under
 * TOPIC; content goes through the ThrowIfNull extension, and the same array reference is stored
 * and exposed.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;

public record RequestIdentifier : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = "RequestIdentifier";
    private readonly byte[] _content;
    public RequestIdentifier(Guid correlationId, byte[] content) : base(correlationId) => _content = content.ThrowIfNull(nameof(content));
    public byte[] Content => _content;
}
