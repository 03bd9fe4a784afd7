/*
 * JSON model of a 64-bit architecture entry: download url, shortcuts and hash.
 */
using Newtonsoft.Json;

namespace InstallationDomain.Akka.Payloads;

public record InstallerArchitecture64bit
{
    [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
    public string? Url { get; set; }

    [JsonProperty("shortcuts", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? Shortcuts { get; set; }

    /// <summary>
    /// Lacks the Ignore setting, so default settings serialize a null hash as null.
    /// </summary>
    [JsonProperty("hash")]
    public string? Hash { get; set; }
}
