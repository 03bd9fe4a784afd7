/*
 * Implements the operating-system processor for Windows: it reads and writes an operation-mode
 * value in the machine registry, restarts the device through shutdown.exe, and gathers hardware,
 * drive, network and OS details from one platform actor. Each Try method sends a Map command with
 * the correlation id, blocks up to three seconds for the reply, rethrows an error outcome and maps
 * the actor's DTOs into the service's types. Any failure, timeouts included, ends in a false
 * return.
 */
using Akka.Actor;
using Akka.Hosting;
using Ixdalin.Foundation;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using DIP.Akka.Features.Hardware.ValueObject;
using DIP.Akka.Features.Hardware.DTO;
using DIP.Akka.Services.Contract;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Runtime.Versioning;
using DIP.Akka.Features.Operation.DTO;

namespace DIP.Akka.WindowsPlatform;

[SupportedOSPlatform("windows")]
public class WindowsProcessor : IOperationSystemProcessor
{
    /// <summary>
    /// The Platform actor shared by all four queries; held as ICanTell because only Ask is used on
    /// it.
    /// </summary>
    readonly ICanTell _infoPlatformActor;
    /// <summary>
    /// Limit for each Ask; a missing reply within it fails the Ask, and the calling Try method
    /// returns false.
    /// </summary>
    static readonly TimeSpan _timeoutAsk = TimeSpan.FromSeconds(3);

    public WindowsProcessor(IRequiredActor<Platform> infoPlatformActor) => _infoPlatformActor = infoPlatformActor.ActorRef;

    public string[] Names => new[] { "Microsoft Windows", "Windows" };

    [SupportedOSPlatform("windows")]
    public void SetOperationMode(string name) =>
        Registry.SetValue(WindowsRegistryKeys.DIPOperationMode.PATH, WindowsRegistryKeys.DIPOperationMode.KEY, name);

    [SupportedOSPlatform("windows")]
    public string GetOperationMode()
    {
        // string.Empty comes back when the value is missing; null only when the key itself is
        // absent, which is mapped to an empty string as well.
        var queryResult = Registry.GetValue(WindowsRegistryKeys.DIPOperationMode.PATH, WindowsRegistryKeys.DIPOperationMode.KEY, string.Empty);
        return queryResult == null ? string.Empty : queryResult.ToString()!;
    }

    /// <summary>
    /// Restart (-r), force-close applications (-f), delay in seconds (-t); e.g. 30 gives "-r -f -t
    /// 30". The process is started and not awaited.
    /// </summary>
    public void RebootDevice(Guid correlationId, ushort secondsDelay) =>
        Process.Start(
            fileName: "shutdown.exe",
            arguments: $"-r -f -t {secondsDelay}");

    public bool TryGetHardwareInfo(Guid correlationId, out Result<DipHardware,Exception> value)
    {
        try
        {
            value = default;
            var command = new MapHardwareInfo(correlationId);

            // Blocks the calling thread; a timeout or failed Ask throws and lands in the catch,
            // giving false with the exception in the Result.
            var @event = _infoPlatformActor.Ask<MappedHardwareInfo>(command, timeout: _timeoutAsk).GetAwaiter().GetResult();
            // Rethrowing sends actor-reported errors down the same catch path as transport
            // failures.
            if (@event.Outcome.IsError) { throw @event.Outcome.Error; }
            var hardware = @event.Outcome.Ok;
            var dIPHardware = new DipHardware(
                hardware.SystemModel,
                hardware.SystemSKUNumber,
                hardware.Manufacturer,
                hardware.DNSHostName,
                hardware.SerialNumber,
                hardware.CPU,
                hardware.RAM
            );
            value = Result.Ok<DipHardware>(dIPHardware);
            return true;
        }
        catch (Exception e)
        {
            value = Result.Error<DipHardware>(e);
            return false;
        }
    }

    public bool TryGetHardwareDrivesInfo(Guid correlationId, out Result<IDictionary<string, DIPHardwareDriveDetails>,Exception> value)
    {
        try
        {
            var command = new MapHardwareDrivesInfo(correlationId);
            var @event = _infoPlatformActor.Ask<MappedHardwareDrivesInfo>(command, timeout: _timeoutAsk).GetAwaiter().GetResult();
            if (@event.Outcome.IsError) { throw @event.Outcome.Error; }
            var drivesInfo = @event.Outcome.Ok;

            // Keeps the actor's keys and copies name, size in GB and volume label; an empty map
            // still yields true.
            var hardwareDrives = drivesInfo.ToDictionary(kvp => kvp.Key, kvp => new DIPHardwareDriveDetails(kvp.Value.Name, kvp.Value.SizeInGB, kvp.Value.VolumeLabel));
            value = Result.Ok<IDictionary<string, DIPHardwareDriveDetails>>(hardwareDrives);
            return true;
        }
        catch (Exception e)
        {
            value = Result.Error<IDictionary<string, DIPHardwareDriveDetails>>(e);
            return false;
        }
    }

    public bool TryGetNetworkInterfacesInfo(Guid correlationId, out Result<IDictionary<string, DIPNetworkInterfaceDetails>, Exception> value)
    {
        try
        {
            var command = new MapNetworkInterfacesInfo(correlationId);
            var @event = _infoPlatformActor.Ask<MappedNetworkInterfacesInfo>(command, timeout: _timeoutAsk).GetAwaiter().GetResult();
            if (@event.Outcome.IsError) { throw @event.Outcome.Error; }
            var networkInterfaces = @event.Outcome.Ok;

            // Only Ethernet interfaces survive, so wireless, loopback and other types are dropped;
            // none matching gives an empty dictionary and true.
            var dipNetworkInterfaces = networkInterfaces.Where(kvp => kvp.Value.Type.Equals(NetworkInterfaceType.Ethernet))
                .ToDictionary(kvp => kvp.Key, kvp => new DIPNetworkInterfaceDetails(kvp.Value.Name, kvp.Value.IPv6, kvp.Value.IPv4, kvp.Value.MAC, kvp.Value.Description));
            value = Result.Ok<IDictionary<string, DIPNetworkInterfaceDetails>>(dipNetworkInterfaces);
            return true;
        }
        catch (Exception e)
        {
            value = Result.Error<IDictionary<string, DIPNetworkInterfaceDetails>>(e);
            return false;
        }
    }

    /// <summary>
    /// Unlike the other queries, failure is reported only by false and an empty dictionary; the
    /// exception is discarded.
    /// </summary>
    public bool TryGetOperationSystemInfo(Guid correlationId, out IDictionary<string, DIPOperationSystemDetails> value)
    {
        try
        {
            value = ImmutableDictionary<string, DIPOperationSystemDetails>.Empty;
            MapOperationSystemInfo command = new(correlationId);
            var @event = _infoPlatformActor.Ask<MappedOperationSystemInfo>(command, timeout: _timeoutAsk).GetAwaiter().GetResult();
            if (@event.Outcome.IsError) { throw @event.Outcome.Error; }
            var operationSystemsInfo = @event.Outcome.Ok;

            value = operationSystemsInfo.ToDictionary(
                kvp => kvp.Key,
                kvp => new DIPOperationSystemDetails(
                    kvp.Value.Name,
                    kvp.Value.Version,
                    kvp.Value.BuildNumber,
                    kvp.Value.UpdateBuildRevision,
                    kvp.Value.InstallDate,
                    kvp.Value.LastBootUpTimeStamp));
            return true;
        }
        catch
        {
            value = ImmutableDictionary<string, DIPOperationSystemDetails>.Empty;
            return false;
        }
    }
}

internal struct WindowsRegistryKeys
{
    public struct DIPOperationMode
    {
        public const string PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
        /// <summary>
        /// The value name is the struct's own name, "DIPOperationMode".
        /// </summary>
        public const string KEY = nameof(DIPOperationMode);
    }
}
