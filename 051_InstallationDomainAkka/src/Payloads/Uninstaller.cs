/*
 * JSON model of a manifest's uninstaller section: an optional script.
 */
using Newtonsoft.Json;

namespace InstallationDomain.Akka.Payloads;

public class Uninstaller
{
    [JsonProperty("script", NullValueHandling = NullValueHandling.Ignore)]
    public string[]? Script { get; set; }
}
