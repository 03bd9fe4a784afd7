namespace Ixdalin.BelraRo.Akka.Features.Hardware.DTO;

/// <summary>
/// One drive of the device: name, size in GB and volume label.
/// </summary>
public record DeviceHardwareDriveDetails(string Name, long SizeInGB, string VolumeLabel);
