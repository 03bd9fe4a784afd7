using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Payloads;

/// <summary>
/// Represents the payload specific to the hardware-drives' DTF.
/// </summary>
internal sealed class HardDrivesPayload : DittoFunctionBlock
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HardDrivesPayload"/>.
    /// </summary>
    public HardDrivesPayload(IDictionary<string, HardDrive> drives)
    {
        // An empty array rather than null keeps the definition present in the payload.
        Definition = Array.Empty<string>();
        // The drives are nested under Properties, then Status, then HardDrivesData.
        Properties = new HardDrivesProperties { Status = new HardDrivesStatus { HardDrivesData = drives } };
    }
}
