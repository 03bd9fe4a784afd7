/*
 * Event record that signals a lost connection, keyed by a correlation Guid and published under
 * TOPIC.
 */
using Ixdalin.BelraRo.Akka.Messages.Contract;
using System;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Events;

public record ConnectionLost(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = nameof(ConnectionLost);
}
