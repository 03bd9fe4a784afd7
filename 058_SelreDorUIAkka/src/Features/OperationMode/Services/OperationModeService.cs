/*
 * Coordinates operation mode changes on Windows by pairing local-machine registry values with
 * messages to actors looked up in the Akka.Hosting registry. A pending install command is stored
 * as JSON before it is sent to the installer actor. The other methods read that value back, resend
 * it as a resume request, or delete it. Replies from the device operation manager are republished
 * on the actor system's event stream. The current mode lives only in memory.
 */
using System.Runtime.Versioning;
using System.Threading.Channels;
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Features.Operation.Actors;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Actors;
using static SelreDor.UI.Domain.Enums;

namespace SelreDor.UI.Akka.Features.OperationMode.Services;

[SupportedOSPlatform("windows")]
public sealed class OperationModeService : IOperationModeService
{
    private readonly global::Akka.Hosting.ActorRegistry actorRegistry;
    private const string AUTO_START_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    private const string AUTO_START_KEY = "Ixdalin_SelreDor_Startup";
    private const string INSTALLING_DIP_OPERATION_MODE_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
    private const string INSTALLING_DIP_OPERATION_MODE_VALUE = "InstallingDIPOperationMode";
    private readonly RebootOptions _options;
    private readonly EventStream _eventStream;
    /// <summary>
    /// Starts as UNDEFINED and changes only through SetOperationMode; it is never loaded from the
    /// registry.
    /// </summary>
    private Domain.Enums.OperationModeStatus _currentOperationMode;

    public OperationModeService(IOptions<RebootOptions> options, global::Akka.Hosting.ActorRegistry actorRegistry, ActorSystem system)
    {
        this.actorRegistry = actorRegistry;
        this._options = options.ThrowIfNull().Value;
        this._eventStream = system.EventStream;
        this._currentOperationMode = Domain.Enums.OperationModeStatus.UNDEFINED;
    }

    public void InstallOperationMode(InstallerActor.InstallOperationModeCommand installOperationMode)
    {
        // The value is written before the actor is told, so the pending command stays recorded
        // even when the installer actor is not registered. A missing key skips the write silently.
        using (var local = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, true))
        {
            local?.SetValue(INSTALLING_DIP_OPERATION_MODE_VALUE, Newtonsoft.Json.JsonConvert.SerializeObject(installOperationMode));
        }

        // An actor missing from the registry is ignored, here and in the other senders, so the
        // call does nothing.
        try
        {
            this.actorRegistry.Get<InstallerActor>().Tell(installOperationMode);
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            // ignore
        }
    }

    public InstallerActor.InstallOperationModeCommand? GetPendingInstallOperationMode()
    {
        using (RegistryKey? key = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, false))
        {
            try
            {
                var json = key?.GetValue(INSTALLING_DIP_OPERATION_MODE_VALUE) as string;
                // A missing key or value gives null, and JSON that fails to deserialize is caught
                // below and also gives null.
                return json is not null ? Newtonsoft.Json.JsonConvert.DeserializeObject<InstallerActor.InstallOperationModeCommand>(json) : null;
            }
            catch
            {
                return null;
            }
        }
    }

    public void RequestReboot()
    {
        // The auto-start entry is removed before the configured shutdown program is started, so
        // the Run key no longer launches this program at the next logon.
        RemoveAutoStart();
        System.Diagnostics.Process.Start(_options.ShutdownFileName, _options.ShutdownParameter);
    }

    public void PersistOperationMode(Domain.Enums.OperationModeStatus operationModeStatus)
    {
        try
        {
            // The Ask is not awaited. The reply is published from a continuation, so a failed Ask
            // surfaces when Result is read inside that continuation, not in this method.
            actorRegistry.Get<DeviceOperationManager>()
                .Ask<DeviceOperationModePersisted>
                (new PersistDeviceOperationMode(Guid.NewGuid(), Domain.Enums.OperationModeStatus.GetOperationModeName(operationModeStatus)))
                .ContinueWith(deviceOperationManager =>
                    _eventStream.Publish(deviceOperationManager.Result));
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            // ignore
        }
    }

    public Domain.Enums.OperationModeStatus GetOperationMode()
        => _currentOperationMode;

    public void SetOperationMode(Domain.Enums.OperationModeStatus operationModeStatus)
    {
        _currentOperationMode = operationModeStatus;
        // Only a defined mode, meaning neither UNDEFINED nor NONE, removes the auto-start entry.
        // The mode is stored in every case.
        if (operationModeStatus != Domain.Enums.OperationModeStatus.UNDEFINED && operationModeStatus != Domain.Enums.OperationModeStatus.NONE)
        {
            RemoveAutoStart();
        }
    }

    private static void RemoveAutoStart()
    {
        using (var key = Registry.LocalMachine.OpenSubKey(AUTO_START_PATH, true))
        {
            // If the Run key is missing there is nothing to remove. Passing false to DeleteValue
            // avoids an exception when the value is absent.
            if (key == null) { return; }
            key.DeleteValue(AUTO_START_KEY, false);
        }
    }

    public void CollectAvailableOperationModesCall()
    {
        try
        {
            actorRegistry.Get<OperationModeScannerActor>()
                .Tell(OperationModeScannerActor.CollectAvailableOperationModesCommand.Create());
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            // ignore
        }
    }

    public void ResumeOperationMode(InstallerActor.InstallOperationModeCommand installOperationMode)
    {
        try
        {
            // Rebuilds the package from the saved command's name, version and timeout, and sends
            // it with an empty string as the third argument.
            actorRegistry
                .Get<DeviceOperationManager>()
                .Tell(
                    new ResumeInstallPackage(
                        Guid.NewGuid(),
                        installOperationMode.OperationModeItem.Timeout,
                        string.Empty,
                        new PackageElement(
                            installOperationMode.OperationModeItem.Name,
                            installOperationMode.OperationModeItem.Version
                        )
                    )
                );
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            // ignore
        }
    }

    public void RemovePendingInstallOperationMode()
    {
        using (var local = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, true))
        {
            // Passing false lets this run even when no pending value exists.
            local?.DeleteValue(INSTALLING_DIP_OPERATION_MODE_VALUE, false);
        }
    }

    public async Task RequestOperationModeAsync()
    {
        try
        {
            // Unlike PersistOperationMode, the continuation is awaited here, so this method
            // completes only after the mapped mode is published. The request itself carries a
            // five-second timespan.
            await actorRegistry.Get<DeviceOperationManager>()
                .Ask<MappedDeviceOperationMode>
                (new MapDeviceOperationMode(Guid.NewGuid(), TimeSpan.FromSeconds(5)))
                .ContinueWith(mappedDeviceOperationMode =>
                    _eventStream.Publish(mappedDeviceOperationMode.Result));
        }
        catch (global::Akka.Hosting.MissingActorRegistryEntryException)
        {
            // ignore
        }
    }
}
