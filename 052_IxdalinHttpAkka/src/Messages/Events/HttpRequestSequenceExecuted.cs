/*
 * Collects the per-request outcomes of a sequence under one correlation id. The constructor copies
 * them with ToArray, so later changes to the source collection, or re-running a lazy query, do not
 * alter Responses.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixdalin.Http.Akka.Messages.Contract;

namespace Ixdalin.Http.Akka.Messages.Events;
public record HttpRequestSequenceExecuted : MessageIdentifiable<Guid>
{
    public HttpRequestSequenceExecuted(Guid correlationId, IEnumerable<HttpRequestExecuted> responses) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(responses, nameof(responses));
        _responses = responses.ToArray();
    }

    public IEnumerable<HttpRequestExecuted> Responses => _responses;

    private readonly HttpRequestExecuted[] _responses;

    public static readonly Type TOPIC = typeof(HttpRequestSequenceExecuted);
}
