namespace Ixdalin.SelreDor.SDK.Features.Hardware.DTO;


/// <summary>
/// Represents the details of a network interface on a device, including its name,
/// IPv6, IPv4, MAC, and description.
/// </summary>
public record DeviceNetworkInterfaceDetails(string Name, string IPv6, string IPv4, string MAC, string Description);
