/*
 * A batch of HttpRequest messages tagged with the requester id they belong to, with the messages
 * themselves handed to the Sequence base.
 */
using System;
using System.Collections.Generic;

using Ixdalin.Foundation.Akka.Commands;

namespace DMS.Akka.Messages.Commands;

[Serializable]
public sealed class HttpRequestSequence : Sequence<HttpRequest>
{
    public HttpRequestSequence(Guid requesterId, IEnumerable<HttpRequest> messages) : base(messages) =>
        RequesterId = requesterId;

    public Guid RequesterId { get; }
}
