using Newtonsoft.Json;

using SelreDor.UI.Akka.Contracts.Interfaces;
using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Contracts.V1;

/// <summary>
/// The V1 operation-mode contract; V2 derives from it and overrides the conversion. The JSON key
/// "FileName" binds to Filename, and all other keys match their property names.
/// </summary>
public record OperationModeDescriptionAttributes
    : IOperationModeDescriptionAttributes
{
    /// <summary>
    /// Gets or sets Name.
    /// </summary>
    [JsonProperty("Name")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets DisplayName.
    /// </summary>
    [JsonProperty("DisplayName")]
    public string? DisplayName { get; set; }

    /// <summary>
    /// Gets or sets version.
    /// </summary>
    [JsonProperty("Version")]
    public string? Version { get; set; }

    /// <summary>
    /// Gets or sets Filename.
    /// </summary>
    [JsonProperty("FileName")]
    public string? Filename { get; set; }

    /// <summary>
    /// Gets or sets Hash.
    /// </summary>
    [JsonProperty("FileNameHash")]
    public string? FileNameHash { get; set; }

    /// <summary>
    /// Gets or sets Signature.
    /// </summary>
    [JsonProperty("Signature")]
    public string? Signature { get; set; }

    /// <summary>
    /// Gets or sets Timeout.
    /// </summary>
    [JsonProperty("Timeout")]
    public TimeSpan Timeout { get; set; }

    /// <summary>
    ///  Gets or sets DisplayTimeout.
    /// </summary>
    [JsonProperty("DisplayTimeout")]
    public TimeSpan DisplayTimeout { get; set; }

    /// <summary>
    /// Gets or sets EULAFile.
    /// </summary>
    [JsonProperty("EULAFile")]
    public string? EULAFile { get; set; }

    /// <summary>
    /// Gets or sets EULAFileHash.
    /// </summary>
    [JsonProperty("EULAFileHash")]
    public string? EULAFileHash { get; set; }

    /// <summary>
    /// Gets or sets Packages.
    /// </summary>
    [JsonProperty("Packages")]
    public HashSet<string>? Packages { get; set; }

    /// <summary>
    /// Argument order must match the parameters of Create; Signature comes before FileNameHash.
    /// Timeout and DisplayTimeout are non-nullable, so values absent from the JSON arrive as
    /// TimeSpan.Zero. Duplicate package names collapse in the HashSet.
    /// </summary>
    public virtual OperationModeDescription ToOperationModeDescription()
        => OperationModeDescription.Create(Name,
                                           DisplayName,
                                           Version,
                                           Filename,
                                           Timeout,
                                           DisplayTimeout,
                                           EULAFile,
                                           EULAFileHash,
                                           Signature,
                                           FileNameHash,
                                           Packages);
}
