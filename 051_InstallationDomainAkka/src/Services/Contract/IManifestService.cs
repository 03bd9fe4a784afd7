using Akka.Actor;

namespace InstallationDomain.Akka.Services.Contract;

/// <summary>
/// Reads one key of a component's manifest ("/user/ComponentInfo"); written from ManifestService and its callers.
/// </summary>
public interface IManifestService
{
    string GetManifestValue(string componentName, string key, IUntypedActorContext context);
}
