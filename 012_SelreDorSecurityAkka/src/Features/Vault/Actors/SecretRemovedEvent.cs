/*
 * Storage event reporting whether a removal succeeded, with an accompanying message.
 */
using System.ComponentModel.DataAnnotations;

using SelreDor.Security.Akka.Actors;

namespace SelreDor.Security.Akka.Features.Vault.Actors;

public record SecretRemovedEvent(Guid CorrelationId, bool Success, string Message)
    : IStorageEvent
{
}
