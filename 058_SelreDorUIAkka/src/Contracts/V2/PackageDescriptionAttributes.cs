/*
 * Adds a Dependencies map to the V1 package description. It passes the converted dependencies into
 * both summary forms. The module types and the component handling are the same as in V1.
 */
using Newtonsoft.Json;
using SelreDor.UI.Akka.Contracts.V1;

using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Contracts.V2;

internal record PackageDescriptionAttributes
    : V1.PackageDescriptionAttributes
{
    /// <summary>
    /// Gets or sets dependencies between software packages.
    /// </summary>
    [JsonProperty("Dependencies")]
    public Dictionary<string, DependencyAttributes>? Dependencies { get; set; }

    /// <summary>
    /// Mirrors the V1 branching but appends the converted dependencies to either summary form.
    /// </summary>
    public override PackageDescriptionSummary ToPackageDescriptionSummary()
    {
        if (Components == null)
        {
            return new PackageDescriptionSummary(Name,
                                                 Version,
                                                 GetSoftwareModuleTypes().ToArray(),
                                                 GetDependencies());
        }

        // As in V1, only the first component is used. An empty list makes First throw, and a null
        // Timeout makes the cast throw.
        ComponentAttributes components = Components.First();

        return new PackageDescriptionSummary(Name,
                                             Version,
                                             GetSoftwareModuleTypes().ToArray(),
                                             components.Name,
                                             components.MetadataFilename,
                                             (TimeSpan)components.Timeout!,
                                             components.EULAFile,
                                             components.EULAFileHash,
                                             components.Hash,
                                             GetDependencies());
    }

    /// <summary>
    /// Returns an empty dictionary when no dependencies were read; keys are kept and values
    /// converted through ToDependency.
    /// </summary>
    private Dictionary<string, Dependency> GetDependencies() =>
        (Dependencies ?? [])
               .ToDictionary(kvp => kvp.Key,
                             kvp => kvp.Value.ToDependency());
}
