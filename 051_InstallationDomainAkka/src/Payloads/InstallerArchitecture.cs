/*
 * JSON model of a manifest's architecture section, holding an optional 64-bit entry.
 */
using Newtonsoft.Json;

namespace InstallationDomain.Akka.Payloads;

public record InstallerArchitecture
{
    [JsonProperty("64bit", NullValueHandling = NullValueHandling.Ignore)]
    public InstallerArchitecture64bit? Bit64 { get; set; }
}
