using Ixdalin.Ditto.Akka.Payloads.Contract;

namespace Ixdalin.Ditto.Akka.Features.HardwareDrives.Payloads;

/// <summary>
/// Represents the payload-properties specific to the hardware-drives feature.
/// </summary>
/// <seealso cref="DittoProperties"/>
internal sealed class HardDrivesProperties : DittoProperties;
