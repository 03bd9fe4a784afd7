/*
 * Command carrying only a correlation id that asks to cancel a provisioning run, published under
 * TOPIC.
 */
using System;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Provisioning.Messages.Commands;

public record CancelProvision(Guid correlationId) : MessageIdentifiable<Guid>(correlationId)
{
    public static readonly string TOPIC = "CancelProvision";
}
