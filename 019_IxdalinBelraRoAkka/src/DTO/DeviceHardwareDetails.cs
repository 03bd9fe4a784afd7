using Ixdalin.Foundation;



namespace Ixdalin.BelraRo.Akka.DTO
{
    /// <summary>
    /// Meant for <br/>
    /// holding device hardware details
    /// </summary>
    public record DeviceHardwareDetails(string? Manufacturer, string? SerialNumber, string? Model, string? SystemSKU,
                                        string? HostName, string? Cpu, string? Ram, string? ChassisType,
                                        string? FamilyName, string? Ctn);
}
