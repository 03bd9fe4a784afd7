/*
 * Maps a JSON package description onto a PackageDescriptionSummary. The JSON properties bind to
 * the settable members. ToPackageDescriptionSummary builds the summary from Name, Version and the
 * module types that GetSoftwareModuleTypes reduces from the raw strings. When a components list
 * exists, it adds details of its first component. Derived records reuse GetSoftwareModuleTypes and
 * override the summary conversion.
 */
using Ixdalin.Foundation.Collections.Generic;

using Newtonsoft.Json;

using SelreDor.UI.Akka.Contracts.Interfaces;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Contracts.V1;

internal record PackageDescriptionAttributes
    : IPackageDescriptionAttributes
{
    /// <summary>
    /// Gets or sets Package name.
    /// </summary>
    [JsonProperty("PackageName")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets Version of package.
    /// </summary>
    [JsonProperty("PackageVersion")]
    public string? Version { get; set; }

    /// <summary>
    /// Gets or sets SoftwareModuleType.
    /// </summary>
    [JsonProperty("SoftwareModuleTypes")]
    public IEnumerable<string>? SoftwareModuleTypes { get; set; }

    /// <summary>
    /// Gets or sets Package-Components, Software Modules/Components.
    /// </summary>
    [JsonProperty("SoftwareComponents")]
    public IEnumerable<ComponentAttributes>? Components { get; set; }

    /// <summary>
    /// Yields nothing when no types were read, so callers always get an array, possibly empty.
    /// </summary>
    protected IEnumerable<string> GetSoftwareModuleTypes()
    {
        if (SoftwareModuleTypes == null)
        {
            yield break;
        }

        // Only entries containing "dip:" anywhere are kept; all others are dropped silently.
        foreach (var softwareModuleType in SoftwareModuleTypes.Where(softwareModuleTypes => softwareModuleTypes.Contains("dip:")))
        {
            var tokens = softwareModuleType.Split(':');

            // With three or more tokens the leading token is removed and the rest rejoined, e.g.
            // "dip:a:b" gives "a:b".
            if (tokens.Length > 2)
            {
                yield return string.Join(":", tokens.Except(new[] { tokens.FirstOrDefault() }));
            }
            else
            {
                // With two tokens only the last is yielded, e.g. "dip:x" gives "x".
                yield return tokens.LastOrDefault()!;
            }
        }
    }

    /// <summary>
    /// Uses the shorter summary with no component details when Components is null.
    /// </summary>
    public virtual PackageDescriptionSummary ToPackageDescriptionSummary()
    {
        if (Components == null)
        {
            return new PackageDescriptionSummary(Name,
                                                 Version,
                                                 GetSoftwareModuleTypes().ToArray());
        }

        // Only the first component feeds the summary; First throws on an empty list.
        ComponentAttributes components = Components.First();

        // The cast throws when the first component has no Timeout.
        return new PackageDescriptionSummary(Name,
                                             Version,
                                             GetSoftwareModuleTypes().ToArray(),
                                             components.Name,
                                             components.MetadataFilename,
                                             (TimeSpan)components.Timeout!,
                                             components.EULAFile,
                                             components.EULAFileHash,
                                             components.Hash);
    }
}
