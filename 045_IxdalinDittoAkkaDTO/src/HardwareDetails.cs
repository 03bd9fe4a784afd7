/*
 * Holds an immutable snapshot of a machine's hardware description as ten strings, set once by the
 * constructor and exposed through IHardwareDetails. Because it is a record, two instances are
 * equal when every one of the ten properties matches by ordinal string comparison.
 */
using Ixdalin.Ditto.Akka.DTO.Interface;

namespace Ixdalin.Ditto.Akka.DTO;

/// <summary>
/// DTO for hardware details implementing IHardwareDetails interface.
/// </summary>
public record HardwareDetails : IHardwareDetails
{
    /// <summary>
    /// Each argument is stored as given, with no null or format checks, so CPU and RAM keep
    /// whatever text the caller passed.
    /// </summary>
    public HardwareDetails(string manufacturer,
                           string serialNumber,
                           string model,
                           string systemSKU,
                           string hostName,
                           string cpu,
                           string ram,
                           string chassisType,
                           string familyName,
                           string ctn)
    {
        Manufacturer = manufacturer;
        SerialNumber = serialNumber;
        Model = model;
        SystemSKU = systemSKU;
        HostName = hostName;
        CPU = cpu;
        RAM = ram;
        ChassisType = chassisType;
        FamilyName = familyName;
        CTN = ctn;
    }

    public string Manufacturer { get; }

    public string SerialNumber { get; }

    public string Model { get; }

    public string SystemSKU { get; }

    public string HostName { get; }

    public string CPU { get; }

    public string RAM { get; }

    public string ChassisType { get; }

    public string FamilyName { get; }

    public string CTN { get; }
}
