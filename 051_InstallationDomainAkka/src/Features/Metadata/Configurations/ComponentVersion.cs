namespace InstallationDomain.Akka.Features.Metadata.Configurations;

/// <summary>
/// A component name and version in the "Metadata" settings (SkipHashValidations); written from its callers.
/// </summary>
public class ComponentVersion
{
    public string Name { get; set; }

    public string Version { get; set; }
}
