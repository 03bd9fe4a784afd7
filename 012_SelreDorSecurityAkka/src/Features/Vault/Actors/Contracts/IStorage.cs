namespace SelreDor.Security.Akka.Features.Vault.Actors.Contracts;

/// <summary>
/// Registry key of the storage (vault) actor (IRequiredActor&lt;IStorage&gt;).
/// </summary>
public interface IStorage
{
}
