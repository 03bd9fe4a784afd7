using Ixdalin.Ditto.Akka.Payloads.Contract;
using Newtonsoft.Json;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Payloads;

/// <summary>
/// Represents the payload-status specific to the hardware-drives feature.
/// </summary>
/// <seealso cref="DittoStatus"/>
internal sealed class HardDrivesStatus : DittoStatus
{
    /// <summary>
    /// The JSON key is fixed here, so renaming the property does not change the payload.
    /// </summary>
    [JsonProperty("hardDrives")]
    public IDictionary<string, HardDrive> HardDrivesData { get; set; }
}
