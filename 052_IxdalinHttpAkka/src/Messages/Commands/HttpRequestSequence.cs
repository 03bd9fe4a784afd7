/*
 * Groups several HttpRequest commands under one correlation id. The sequence is stored as given,
 * so a lazy query is re-run on each read.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Contract;

namespace Ixdalin.Http.Akka.Messages.Commands;

public record HttpRequestSequence : MessageIdentifiable<Guid>
{
    public HttpRequestSequence(Guid correlationId, IEnumerable<HttpRequest> requests) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(requests, nameof(requests));
        Requests = requests;
    }

    public IEnumerable<HttpRequest> Requests { get; }

    public static readonly Type TOPIC = typeof(HttpRequestSequence);
}
