/*
 * Storage command carrying a secret to store for an application name and user name.
 */
using System.ComponentModel.DataAnnotations;

using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Features.Vault.Enums;

namespace SelreDor.Security.Akka.Features.Vault.Actors;

public record StoreSecretCommand([Required] Guid CorrelationId, [Required] string ApplicationName, [Required] string UserName, [Required] string Secret)
    : IStorageCommand
{
    /// <summary>
    /// Generates a new random correlation id, leaving callers to pass only the application, user
    /// and secret.
    /// </summary>
    public StoreSecretCommand(string applicationName, string userName, string secret)
        : this(CorrelationId: System.Guid.NewGuid(), ApplicationName: applicationName, UserName: userName, Secret: secret)
    {
    }

    public VaultAction Action { get; } = VaultAction.Store;
}
