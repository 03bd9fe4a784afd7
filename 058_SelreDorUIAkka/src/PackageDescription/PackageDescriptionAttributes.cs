/*
 * Describes a package and its software components as they are read from JSON. Newtonsoft fills
 * each property from the key named in its attribute, not from its C# name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.PackageDescription
{
  public class PackageDescriptionAttributes
  {
    [JsonProperty("PackageName")]
    public string Name { get; set; }

    /// <summary>
    /// The JSON key "PackageVersion" fills Version, just as "PackageName" fills Name above.
    /// </summary>
    [JsonProperty("PackageVersion")]
    public string Version { get; set; }

    [JsonProperty("SoftwareModuleTypes")]
    public string[] SoftwareModuleTypes { get; set; }

    /// <summary>
    /// Each entry of "SoftwareComponents" becomes a ComponentAttributes with its own file, timeout,
    /// optional EULA data and hash.
    /// </summary>
    [JsonProperty("SoftwareComponents")]
    public IEnumerable<ComponentAttributes> Components { get; set; }
  }

  public class ComponentAttributes
  {
    [JsonProperty("ComponentName")]
    public string Name { get; set; }

    /// <summary>
    /// The JSON "FileName" lands in MetadataFilename.
    /// </summary>
    [JsonProperty("FileName")]
    public string MetadataFilename { get; set; }

    [JsonProperty("Timeout")]
    public string Timeout { get; set; }

    [JsonProperty("EULAFile")]
    public string? EULAFile { get; set; }

    [JsonProperty("EULAFileHash")]
    public string? EULAFileHash { get; set; }

    /// <summary>
    /// The "Sha256" key fills Hash.
    /// </summary>
    [JsonProperty("Sha256")]
    public string Hash { get; set; }
  }
}
