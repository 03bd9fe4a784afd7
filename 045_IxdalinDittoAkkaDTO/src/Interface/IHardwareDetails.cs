/*
 * Read-only description of one device's hardware, with every value, including chassis type and
 * CTN, exposed as a string.
 */
namespace Ixdalin.Ditto.Akka.DTO.Interface;

public interface IHardwareDetails
{
    string Manufacturer { get; }

    string SerialNumber { get; }

    string Model { get; }

    string SystemSKU { get; }

    string HostName { get; }

    string CPU { get; }

    string RAM { get; }

    string ChassisType { get; }

    string FamilyName { get; }

    string CTN { get; }
}
