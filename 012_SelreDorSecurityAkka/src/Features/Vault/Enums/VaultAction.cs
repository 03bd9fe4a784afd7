namespace SelreDor.Security.Akka.Features.Vault.Enums;

/// <summary>
/// The vault operation a storage command asks for.
/// </summary>
public enum VaultAction
{
    Store,
    Retreive,
    Remove
}
