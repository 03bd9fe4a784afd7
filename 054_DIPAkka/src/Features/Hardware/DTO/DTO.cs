/*
 * Immutable records carrying hardware facts: machine details, a drive's name, size and label, and
 * a network interface's addresses, MAC and description.
 */
namespace DIP.Akka.Features.Hardware.DTO;

/// <summary>
/// The boot timestamp is a long, while every other detail, Cpu and Ram included, is text.
/// </summary>
public record DIPHardwareDetails(string Manufacturer, 
                                 string SerialNumber,
                                 string Model,
                                 string SystemSKU,
                                 string HostName,
                                 string Cpu,
                                 string Ram,
                                 string ChassisType,
                                 string FamilyName,
                                 string Ctn,
                                 long LastBootUpTimeStamp);
/// <summary>
/// Size is a whole number of gigabytes.
/// </summary>
public record DIPHardwareDriveDetails(string Name, long SizeInGB, string VolumeLabel);

public record DIPNetworkInterfaceDetails(string Name, string IPv6, string IPv4, string MAC, string Description);
