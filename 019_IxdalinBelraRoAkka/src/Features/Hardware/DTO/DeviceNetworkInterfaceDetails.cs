namespace Ixdalin.BelraRo.Akka.Features.Hardware.DTO;

/// <summary>
/// One network interface of the device: name, addresses, MAC and description.
/// </summary>
public record DeviceNetworkInterfaceDetails(string Name, string IPv6, string IPv4, string MAC, string Description);
