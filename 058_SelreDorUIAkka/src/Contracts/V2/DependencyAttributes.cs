using System.Text.Json.Serialization;

using Newtonsoft.Json;

using static SelreDor.UI.Akka.ValueObjects;

namespace SelreDor.UI.Akka.Contracts.V2;

/// <summary>
/// Optional version bounds for one dependency; a bound absent from the JSON stays null.
/// </summary>
public record DependencyAttributes
{
    /// <summary>
    /// Gets or sets least Version of specific dependency.
    /// </summary>
    [JsonProperty("MinimumVersion")]
    public Version? MinimumVersion { get; set; }

    /// <summary>
    /// Gets or sets highest Version of specific dependency.
    /// </summary>
    [JsonProperty("MaximumVersion")]
    public Version? MaximumVersion { get; set; }

    /// <summary>
    /// Both bounds pass through unchanged, null included; the Version instances are shared.
    /// </summary>
    public Dependency ToDependency() =>
        new()
        {
            MinimumVersion = MinimumVersion,
            MaximumVersion = MaximumVersion
        };
}
