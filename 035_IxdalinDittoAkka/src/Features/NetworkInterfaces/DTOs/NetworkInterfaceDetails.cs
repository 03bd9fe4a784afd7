namespace Ixdalin.Ditto.Akka.Features.NetworkInterfaces.DTOs;

/// <summary>
/// Data carrier of network interface information.
/// </summary>
/// <param name="Name">The name of the network interface.</param>
/// <param name="IPv6">The IPv6-address of the network interface.</param>
/// <param name="IPv4">The IPv4-address of the network interface.</param>
/// <param name="MAC">The MAC-address of the network interface.</param>
/// <param name="Description">The description of the network interface.</param>
public record NetworkInterfaceDetails(string Name, string IPv6, string IPv4, string MAC, string Description);
