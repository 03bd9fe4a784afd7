namespace Ixdalin.Ditto.Akka.Features.TypePlate.DTOs
{
    /// <summary>
    /// Describes hardware details which are compatible with the feature
    /// </summary>
    /// <remarks>
    /// This DTO is mapped into the Hardware value object. 
    /// </remarks>
    public record HardwareDetails(string Manufacturer, string SerialNumber, string Model, string SystemSKU,
        string HostName, string CPU, string RAM, string ChassisType, string FamilyName, string CTN,
        long SystemBootTime);
}
