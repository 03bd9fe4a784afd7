/*
 * Immutable record holding ten hardware and identity fields of a machine, all stored as strings,
 * with value equality over all of them.
 */
namespace Ixdalin.SelreDor.SDK.DTOs;

public record SystemHardwareDetails(string Manufacturer,
                                string SerialNumber,
                                string Model,
                                string SystemSKU,
                                string HostName,
                                string CPU,
                                string RAM,
                                string ChassisType,
                                string FamilyName,
                                string CTN);
