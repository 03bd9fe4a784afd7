/*
 * Holds a machine's model, SKU, maker, host name, serial number, CPU and RAM, all as strings.
 */
namespace Ixdalin.WindowsPlatform.Akka.DTO
{
    public record HardwareDetails(string SystemModel,
        string SystemSKUNumber,
        string Manufacturer,
        string DNSHostName,
        string SerialNumber,
        string CPU,
        string RAM);
    
}
