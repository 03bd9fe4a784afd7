/*
 * Maps device data into string values for the digital twin, and raw byte content into operation
 * DTOs. Every member takes a correlation id first and follows the Try pattern: a bool reports
 * success and the result comes back through an out parameter, so callers should read it only after
 * true. Collections are passed as key and value pairs where entries are keyed, such as sensors,
 * drives, interfaces and packages.
 */
using Ixdalin.BelraRo.Akka.Features.Hardware.DTO;
using Ixdalin.BelraRo.Akka.Features.Health.DTOs;
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;

namespace Ixdalin.BelraRo.Akka.Services.Contracts;

public interface IDigitalTwinMapper
{
    /// <summary>
    /// Maps a whole health provider at once; state and ping are also covered on their own by
    /// TryMapHealthProviderState and TryMapHealthProviderPing.
    /// </summary>
    bool TryMapHealthProvider(Guid correlationId, string deviceId, string provider, string state, string ping,
        int updateInterval,
        IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors,
        IEnumerable<KeyValuePair<string, HealthProviderAvailableSensor>> availableSensors,
        out string mappedValue);

    bool TryMapHealthProviderActiveSensors(Guid correlationId, string deviceId,
        string provider,
        IEnumerable<KeyValuePair<string, HealthProviderActiveSensor>> activeSensors,
        out string mappedValue);

    /// <summary>
    /// Single-sensor counterpart of TryMapHealthProviderActiveSensors.
    /// </summary>
    bool TryMapHealthProviderActiveSensor(Guid correlationId, string deviceId, string provider,
        HealthProviderActiveSensor sensor, out string mappedValue);

    bool TryMapHealthProviderState(Guid correlationId, string deviceId, string provider, string state,
        out string mappedValue);

    bool TryMapHealthProviderPing(Guid correlationId, string deviceId, string provider, string ping,
        out string mappedValue);

    bool TryMapHardwareDetails(Guid correlationId, string deviceId, DeviceHardwareDetails dto, out string mappedValue);

    bool TryMapHardwareDrivesDetails(Guid correlationId, string deviceId,
        IEnumerable<KeyValuePair<string, DeviceHardwareDriveDetails>> drives,
        out string mappedValue);

    bool TryMapNetworkInterfacesDetails(Guid correlationId, string deviceId,
        IEnumerable<KeyValuePair<string, DeviceNetworkInterfaceDetails>> netInterfaces, out string mappedValue);

    /// <summary>
    /// Follows the same shape as the other mappers, though its name lacks Map, and takes licenses
    /// as a plain sequence rather than keyed pairs.
    /// </summary>
    bool TrySoftwareLicenseDetails(Guid correlationId, string deviceId, IEnumerable<PackageLicenseDetails> licenses,
        out string mappedValue);

    /// <summary>
    /// Combines the operation status, operating systems and packages; TryMapSoftwareDetails covers
    /// only the packages.
    /// </summary>
    bool TryMapFullSoftwareDetails(Guid correlationId, string deviceId,
        string deviceOperationStatus,
        IEnumerable<KeyValuePair<string, OperationSystemDetails>> operationSystems,
        IEnumerable<KeyValuePair<string, PackageDetails>> softwarePackages,
        out string mappedValue);

    bool TryMapSoftwareDetails(Guid correlationId, string deviceId,
        IEnumerable<KeyValuePair<string, PackageDetails>> softwarePackages,
        out string mappedValue);

    /// <summary>
    /// The only member that yields several strings, as an IEnumerable, rather than a single mapped
    /// string.
    /// </summary>
    bool TryMapSoftwareOperationStatus(Guid correlationId, string deviceId, string operationCorrelationId,
        BelraRoperationStatus status,
        string senderMessage, BelraRoStatusCode statusCode, string softwareName, string softwareVersion, int progress,
        out IEnumerable<string> mappedValue);

    /// <summary>
    /// Maps the other way, from raw bytes to a DTO, and also returns an exception so the caller can
    /// report why mapping failed.
    /// </summary>
    bool TryMapInstallOperation(Guid correlationId, byte[] content, out InstallOperationDetails value,
        out Exception exception);

    /// <summary>
    /// Same shape as TryMapInstallOperation, producing reboot details.
    /// </summary>
    bool TryMapRebootOperation(Guid correlationId, byte[] content, out RebootOperationDetails value,
        out Exception exception);

    /// <summary>
    /// Takes plain string pairs rather than typed DTOs.
    /// </summary>
    bool TryMapGatewayService(Guid correlationId, string deviceId, string provider,
        IEnumerable<KeyValuePair<string, string>> values, out string mappedValue);
}
