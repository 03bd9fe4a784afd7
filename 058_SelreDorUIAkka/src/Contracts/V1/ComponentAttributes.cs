/*
 * Maps a component entry's JSON fields onto properties and reads Timeout from any value as a
 * TimeSpan.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace SelreDor.UI.Akka.Contracts.V1;

[PublicAPI]
public record ComponentAttributes
{
    [JsonProperty("ComponentName")]
    public string? Name { get; set; }

    [JsonProperty("FileName")]
    public string? MetadataFilename { get; set; }

    private TimeSpan _timeout;

    [JsonProperty("Timeout")]
    public object Timeout
    {
        // The getter returns the TimeSpan boxed as an object.
        get => _timeout;
        set
        {
            // Text that cannot be parsed leaves the earlier value, zero by default, unchanged,
            // while "00:01:30" yields 90 seconds.
            if (TimeSpan.TryParse(value.ToString(), out var ts))
            {
                _timeout = ts;
            }
        }
    }

    [JsonProperty("EULAFile")]
    public string? EULAFile { get; set; }

    [JsonProperty("EULAFileHash")]
    public string? EULAFileHash { get; set; }

    [JsonProperty("Sha256")]
    public string? Hash { get; set; }
}
