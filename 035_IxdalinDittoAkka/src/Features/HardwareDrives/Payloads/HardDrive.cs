/*
 * One drive entry of the "hardDrives" payload dictionary, copied from HardwareDrive and serialized
 * under these JSON names.
 */
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Payloads;

internal sealed class HardDrive
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("volumeLabel")]
    public string? VolumeLabel { get; set; }

    [JsonProperty("sizeInGB")]
    public long SizeInGB { get; set; }
}
