namespace SelreDor.Security.Akka.Actors.Contracts;

/// <summary>
/// Registry key of the security manager actor (IRequiredActor&lt;ISecurityManager&gt;).
/// </summary>
public interface ISecurityManager
{
}
