/*
 * Immutable record of ten strings describing a machine, such as its manufacturer, CPU, RAM and
 * host name.
 */
namespace ServiceBus.Akka.DTO;

public record SystemHardwareSummary(
    string Manufacturer,
    string SerialNumber,
    string Model,
    string SystemSKU,
    string HostName,
    string Cpu,
    string Ram,
    string ChassisType,
    string FamilyName,
    string Ctn);
