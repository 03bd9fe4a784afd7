/*
 * Immutable record holding a machine's hardware identity as seven strings. The constructor sets
 * each one once and stores it as given, with no parsing or null checks.
 */
using Ixdalin.WindowsPlatform.Akka.DTO.Interface;

namespace Ixdalin.WindowsPlatform.Akka.DTO;

public record HardwareDetails : IHardwareDetails
{
    /// <summary>
    /// All seven parameters are strings, so arguments passed in the wrong order still compile and
    /// are stored without complaint.
    /// </summary>
    public HardwareDetails(string systemModel, string systemSKUNumber, string manufacturer, string dnsHostName, string serialNumber, string cpu, string ram)
    {
        SystemModel = systemModel;
        SystemSKUNumber = systemSKUNumber;
        Manufacturer = manufacturer;
        DNSHostName = dnsHostName;
        SerialNumber = serialNumber;
        CPU = cpu;
        RAM = ram;
    }

    public string SystemModel { get; }

    public string SystemSKUNumber { get; }

    public string Manufacturer { get; }

    public string DNSHostName { get; }

    public string SerialNumber { get; }

    public string CPU { get; }

    public string RAM { get; }
}
