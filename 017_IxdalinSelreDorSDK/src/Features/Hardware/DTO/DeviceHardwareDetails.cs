namespace Ixdalin.SelreDor.SDK.Features.Hardware.DTO;


/// <summary>
/// Represents the hardware details of a device, including information about its manufacturer,
/// serial number, model, system SKU, host name, CPU, RAM, chassis type, family name, and CTN.
/// </summary>
public record DeviceHardwareDetails(string Manufacturer, string SerialNumber, string Model, string SystemSKU, string HostName, string CPU, string RAM, string ChassisType, string FamilyName, string CTN);
