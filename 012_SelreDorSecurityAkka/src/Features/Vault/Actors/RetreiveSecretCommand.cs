/*
 * Storage command asking for the secret kept under an application name.
 */
using System.ComponentModel.DataAnnotations;

using SelreDor.Security.Akka.Actors;
using SelreDor.Security.Akka.Features.Vault.Enums;

namespace SelreDor.Security.Akka.Features.Vault.Actors;

public record RetreiveSecretCommand([Required] Guid CorrelationId, [Required] string ApplicationName)
    : IStorageCommand
{
    /// <summary>
    /// Generates a new random correlation id, so callers pass only the application name.
    /// </summary>
    public RetreiveSecretCommand(string applicationName)
        : this(CorrelationId: System.Guid.NewGuid(), ApplicationName: applicationName) { }

    public VaultAction Action { get; } = VaultAction.Retreive;
}
