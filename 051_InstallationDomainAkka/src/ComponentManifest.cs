namespace InstallationDomain.Akka;

/// <summary>
/// The keys of a component's manifest that "/user/ComponentInfo" answers (its names are the keys the
/// InstallationActor asks for by nameof); written from its callers.
/// </summary>
public class ComponentManifest
{
    public string CliExecutable { get; set; }

    public string Version { get; set; }
}
