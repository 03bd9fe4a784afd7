/*
 * Read-only hardware facts as the Windows platform reports them, with every value, from system
 * model to RAM, as a string.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO.Interface;

public interface IHardwareDetails
{
    string SystemModel { get; }

    string SystemSKUNumber { get; }

    string Manufacturer { get; }

    string DNSHostName { get; }

    string SerialNumber { get; }

    string CPU { get; }

    string RAM { get; }
}
