namespace DIP.Akka.Features.Hardware.ValueObject
{
    /// <summary>
    /// Provides the DIP hardware details using a record entity.
    /// The hardware detail starts after initialization with derived fields.
    /// </summary>
    /// <param name="SystemModel">The system model value e.g Win32_BIOS .</param>
    /// <param name="SystemSKUNumber">The system serial number e.g Win32_BaseBoard.</param>
    /// <param name="Manufacturer">The manufacturer.</param>
    /// <param name="DNSHostName">The computer system name.</param>
    /// <param name="SerialNumber">The device serial number.</param>
    /// <param name="CPU">Retrieve the processor information.</param>
    /// <param name="RAM">Collect the installed physical memory inside the device.</param>
    public record DipHardware(
        string SystemModel,
        string SystemSKUNumber,
        string Manufacturer,
        string DNSHostName,
        string SerialNumber,
        string CPU,
        string RAM);
}
