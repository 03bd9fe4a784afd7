namespace Ixdalin.BelraRo.Akka.Features.Hardware.DTO;

/// <summary>
/// The device's hardware as the DIP mapper hands it on (type plate and last boot time).
/// </summary>
public record DeviceHardwareDetails(string Manufacturer, string SerialNumber, string Model, string SystemSKU,
    string HostName, string Cpu, string Ram, string ChassisType, string FamilyName, string Ctn, long SystemBootTime);
