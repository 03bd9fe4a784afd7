/*
 * Positional records holding a machine's operating system, hardware, network interface and
 * operation mode details as plain strings, plus an install date; records compare by value, and
 * only OperatingSystemDetails is sealed.
 */
using System;

namespace ServiceBus.Akka.Features.PeerToPeer.DTO
{
    public sealed record OperatingSystemDetails(string Name, string Version, string BuildNumber, string PatchLevel, DateTime InstallDate);

    public record SystemHardwareDetails(string Manufacturer, string SerialNumber, string Model, string SystemSKU, string HostName, string Cpu, string Ram, string ChassisType, string FamilyName, string Ctn);
    public record SystemNetworkInterfaceDetails(string Name, string IPv6, string IPv4, string MAC, string Description);
    public record SystemOperationModeDetails(string OperationMode);
}
