/*
 * JSON model of a manifest's installer section: an optional script.
 */
using Newtonsoft.Json;

namespace InstallationDomain.Akka.Payloads;

public record Installer
{
    [JsonProperty("script", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? Script { get; set; }
}
