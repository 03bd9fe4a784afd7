/*
 * Internal command pairing a correlation id with raw provisioning bytes; null content throws, and
 * Content returns the very array passed in.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;

internal record MapProvisionInfo : MessageIdentifiable<Guid>
{
    private readonly byte[] _content;
    public MapProvisionInfo(Guid correlationId, byte[] content) : base(correlationId) => _content = content ?? throw new ArgumentNullException(nameof(content));
    public byte[] Content => _content;
}
