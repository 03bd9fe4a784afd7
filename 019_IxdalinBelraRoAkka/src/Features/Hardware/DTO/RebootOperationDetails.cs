namespace Ixdalin.BelraRo.Akka.Features.Hardware.DTO;

/// <summary>
/// A reboot requested by the cloud: the command's path and the delay in seconds before the reboot.
/// </summary>
public record RebootOperationDetails(string Path, ushort SecondsDelay);
