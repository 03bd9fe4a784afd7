/*
 * Bundles a package's name and version, its component settings, its module types and a map of
 * dependencies into one immutable record. The convenience constructors build the nested package
 * item and component from plain values.
 */
namespace SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;

/// <summary>
/// The primary constructor stores Dependencies exactly as given, null included; only the
/// convenience constructors below guarantee a non-null map.
/// </summary>
public sealed record PackageDescriptionSummary(
    SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem Package,
    SoftwareComponent Component,
    string[] SoftwareModuleTypes,
    System.Collections.Generic.IDictionary<string, SelreDor.UI.Akka.ValueObject.Dependency> Dependencies)
{
    /// <summary>
    /// Uses a default component and a new empty dependency map, so Dependencies is never null on
    /// this path.
    /// </summary>
    public PackageDescriptionSummary(string packageName, string packageVersion, string[] softwareModuleTypes)
        : this(new SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem(packageName, packageVersion),
            new SoftwareComponent(), softwareModuleTypes,
            new System.Collections.Generic.Dictionary<string, SelreDor.UI.Akka.ValueObject.Dependency>())
    {
    }

    /// <summary>
    /// A null dependencies argument is replaced with a new empty map, so a caller passing null
    /// still gets a usable map.
    /// </summary>
    public PackageDescriptionSummary(string packageName, string packageVersion, string[] softwareModuleTypes,
        System.Collections.Generic.IDictionary<string, SelreDor.UI.Akka.ValueObject.Dependency> dependencies)
        : this(new SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem(packageName, packageVersion),
            new SoftwareComponent(), softwareModuleTypes,
            dependencies ?? new System.Collections.Generic.Dictionary<string, SelreDor.UI.Akka.ValueObject.Dependency>())
    {
    }

    /// <summary>
    /// Builds the component from its six settings (metadata file, timeout, EULA file, hashes) and
    /// starts with an empty dependency map.
    /// </summary>
    public PackageDescriptionSummary(string packageName, string packageVersion, string[] softwareModuleTypes,
        string componentName, string metadataFilename, System.TimeSpan timeout,
        string eulaFile, string eulaFileHash, string hash)
        : this(new SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem(packageName, packageVersion),
            new SoftwareComponent(componentName, metadataFilename, timeout, eulaFile, eulaFileHash, hash),
            softwareModuleTypes,
            new System.Collections.Generic.Dictionary<string, SelreDor.UI.Akka.ValueObject.Dependency>())
    {
    }

    /// <summary>
    /// The full form, with component settings and dependencies; a null map is again replaced by an
    /// empty one, while the module type array is kept as the same reference.
    /// </summary>
    public PackageDescriptionSummary(string packageName, string packageVersion, string[] softwareModuleTypes,
        string componentName, string metadataFilename, System.TimeSpan timeout,
        string eulaFile, string eulaFileHash, string hash,
        System.Collections.Generic.IDictionary<string, SelreDor.UI.Akka.ValueObject.Dependency> dependencies)
        : this(new SelreDor.UI.Akka.Features.SoftwarePackages.DTOs.PackageItem(packageName, packageVersion),
            new SoftwareComponent(componentName, metadataFilename, timeout, eulaFile, eulaFileHash, hash),
            softwareModuleTypes,
            dependencies ?? new System.Collections.Generic.Dictionary<string, SelreDor.UI.Akka.ValueObject.Dependency>())
    {
    }
}
