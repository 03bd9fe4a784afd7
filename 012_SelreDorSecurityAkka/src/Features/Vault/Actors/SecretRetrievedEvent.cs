using System.ComponentModel.DataAnnotations;

using SelreDor.Security.Akka.Actors;

namespace SelreDor.Security.Akka.Features.Vault.Actors;

/// <summary>
/// Message indicating that a secret has been retrieved.
/// </summary>
/// <param name="CorrelationId">Correlation Id.</param>
/// <param name="Secret">The returned secret from the vault when Success is true. Otherwise null.</param>
/// <param name="Success">Flag if it was successfull or not.</param>
/// <param name="Message">If not success the message why it failed. Otherwise null.</param>
public record SecretRetrievedEvent(Guid CorrelationId, string Secret, bool Success, string Message)
    : IStorageEvent
{
}
