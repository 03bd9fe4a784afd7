/*
 * Maps one JSON operation-mode description onto string properties through Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.PackageDescription
{
  public class OperationModeDescriptionAttributes
  {
    [JsonProperty("Name")]
    public string Name { get; set; }
    [JsonProperty("DisplayName")]
    public string DisplayName { get; set; }
    [JsonProperty("Version")]
    public string Version { get; set; }
    /// <summary>
    /// The C# name Filename differs from its JSON key "FileName", so searching the JSON for the
    /// property name will not find it.
    /// </summary>
    [JsonProperty("FileName")]
    public string Filename { get; set; }
    [JsonProperty("FileNameHash")]
    public string FileNameHash { get; set; }
    [JsonProperty("Signature")]
    public string? Signature { get; set; }
    /// <summary>
    /// Timeout and DisplayTimeout stay as raw strings, so any conversion to a number or time span
    /// must be done by the code that reads them.
    /// </summary>
    [JsonProperty("Timeout")]
    public string Timeout { get; set; }
    [JsonProperty("DisplayTimeout")]
    public string DisplayTimeout { get; set; }
    [JsonProperty("EULAFile")]
    public string? EULAFile { get; set; }
    [JsonProperty("EULAFileHash")]
    public string? EULAFileHash { get; set; }
    [JsonProperty("Packages")]
    public string[] Packages { get; set; }
  }
}
