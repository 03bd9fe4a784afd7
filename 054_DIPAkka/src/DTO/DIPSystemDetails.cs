/*
 * Immutable record of identity and hardware fields describing a DIP system.
 */
namespace DIP.Akka.DTO;

public record DIPSystemDetails(string Manufacturer, string SerialNumber, string Model, string SystemSKU, string HostName, string Cpu, string Ram, string ChassisType, string FamilyName, string Ctn);
