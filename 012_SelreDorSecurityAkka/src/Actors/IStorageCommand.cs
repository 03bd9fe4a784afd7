/*
 * Defines a storage command keyed by correlation id and vault action.
 */
using SelreDor.Security.Akka.Features.Vault.Enums;

namespace SelreDor.Security.Akka.Actors;

public interface IStorageCommand
{
    Guid CorrelationId { get; }

    VaultAction Action { get; }

    /// <summary>
    /// Reuses CorrelationId so the reply matches its command; Success is always false.
    /// </summary>
    IStorageEvent ToEventError(string message) => new StorageEventError(CorrelationId, false, message);
}
