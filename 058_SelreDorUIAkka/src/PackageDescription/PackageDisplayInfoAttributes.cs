/*
 * Gives the JSON shape of a package display record, with a package, a component and nested
 * sub-components that name further package and component pairs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.PackageDescription
{
  public class PackageDisplayInfoAttributes
  {
    [JsonProperty("PackageName")]
    public string Name { get; set; }

    [JsonProperty("ComponentName")]
    public string Component { get; set; }

    [JsonProperty("Signature")]
    public string? Signature { get; set; }

    /// <summary>
    /// Left null when the JSON has no "SubComponents" key, and the mapping service then uses an
    /// empty sequence.
    /// </summary>
    [JsonProperty("SubComponents")]
    public IEnumerable<SubComponentAttributes> SubComponents { get; set; }
  }

  public class SubComponentAttributes
  {
    [JsonProperty("PackageName")]
    public string Name { get; set; }

    [JsonProperty("ComponentName")]
    public string Component { get; set; }
  }
}
