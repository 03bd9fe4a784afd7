/*
 * Runs the operation-mode lifecycle on Windows by combining values under the local machine
 * registry hive with messages told to actors. An install request is stored in the registry as JSON
 * and then sent to the installer actor. GetPendingInstallOperationMode can read that request back,
 * ResumeOperationMode can continue it, and RemovePendingInstallOperationMode can clear it. The
 * current mode lives only in this instance's memory. Setting a concrete mode or requesting a
 * reboot deletes the startup value under the Windows Run key.
 */
using System.Runtime.Versioning;
using Akka.Actor;
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Configurations;
using Ixdalin.SelreDor.SDK.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using Newtonsoft.Json;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Messages.Command;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Services;

[SupportedOSPlatform("windows")]
public class OperationModeService : IOperationModeService
{
    private const string AUTO_START_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    private const string AUTO_START_KEY = @"Ixdalin_SelreDor_Startup";
    private const string INSTALLING_DIP_OPERATION_MODE_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
    private const string INSTALLING_DIP_OPERATION_MODE_VALUE = "InstallingDIPOperationMode";

    private readonly RebootOptions _options;

    /// <summary>
    /// Starts as UNDEFINED and changes only through SetOperationMode; nothing loads it from the
    /// registry or the actors.
    /// </summary>
    private OperationModeStatus _currentOperationMode = OperationModeStatus.UNDEFINED;

    public OperationModeService(IOptions<RebootOptions> options)
    {
        _options = options.ThrowIfNull(nameof(options)).Value;
    }

    public void InstallOperationMode(InstallOperationMode operationMode)
    {
        // The registry write comes before the actor message. If the key is absent, OpenSubKey
        // returns null, nothing is stored, and the installer actor is still told.
        using (var registryKey = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, true))
        {
            registryKey?.SetValue(INSTALLING_DIP_OPERATION_MODE_VALUE, JsonConvert.SerializeObject(operationMode));
        }

        SystemActors.InstallerActor.Tell(operationMode);
    }

    public InstallOperationMode? GetPendingInstallOperationMode()
    {
        using var registryKey = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, false);

        // Yields null when the key or value is missing, when the value is not a string, or when
        // reading or deserializing throws. An exception from opening the key happens outside this
        // try and is not caught here.
        try
        {
            var value = registryKey?.GetValue(INSTALLING_DIP_OPERATION_MODE_VALUE);

            return value is string json
                ? JsonConvert.DeserializeObject<InstallOperationMode>(json)
                : default;
        }
        catch (Exception)
        {
            return default;
        }
    }

    public void RequestReboot()
    {
        // The startup value is deleted before the shutdown command from the options is started.
        RemoveAutoStart();
        System.Diagnostics.Process.Start(_options.ShutdownFileName, _options.ShutdownParameter);
    }

    public void PersistOperationMode(OperationModeStatus operationModeStatus)
    {
        // Each request gets a fresh Guid, and the mode is sent as its name rather than as the
        // status object.
        SDKSystemActors.SystemActor.Tell(new PersistOperationMode(Guid.NewGuid(),
            OperationModeStatus.GetOperationModeName(operationModeStatus)));
    }

    public OperationModeStatus GetOperationMode()
    {
        return _currentOperationMode;
    }

    /// <summary>
    ///     Sets the current operation mode.
    /// </summary>
    /// <param name="operationModeStatus"></param>
    public void SetOperationMode(OperationModeStatus operationModeStatus)
    {
        _currentOperationMode = operationModeStatus;

        // UNDEFINED and NONE leave the startup value in place; any other mode removes it.
        if (operationModeStatus != OperationModeStatus.UNDEFINED && operationModeStatus != OperationModeStatus.NONE)
        {
            RemoveAutoStart();
        }
    }

    /// <summary>
    ///     Removes the autostart entry for the service
    /// </summary>
    private static void RemoveAutoStart()
    {
        using var registryKey = Registry.LocalMachine.OpenSubKey(AUTO_START_PATH, true);
        if (registryKey == null)
        {
            return;
        }

        // Passing false makes a missing value a no-op, so repeated calls do not throw.
        registryKey.DeleteValue(AUTO_START_KEY, false);
    }

    public void CollectAvailableOperationModes()
    {
        SystemActors.OperationModeScannerActor.Tell(new CollectAvailableOperationModes());
    }

    public void ResumeOperationMode(InstallOperationMode installOperationMode)
    {
        var packageOperation = new PackageOperation(
            installOperationMode.OperationModeItem.Name,
            installOperationMode.OperationModeItem.Version);

        // Only the mode item's name, version and timeout are taken from the request; the second
        // argument is always an empty string.
        SDKSystemActors.InstallPackageActor.Tell(new ResumeInstallPackage(
            installOperationMode.OperationModeItem.Timeout,
            string.Empty,
            packageOperation));
    }

    public void RemovePendingInstallOperationMode()
    {
        using var registryKey = Registry.LocalMachine.OpenSubKey(INSTALLING_DIP_OPERATION_MODE_PATH, true);
        if (registryKey == null)
        {
            return;
        }

        registryKey.DeleteValue(INSTALLING_DIP_OPERATION_MODE_VALUE, false);
    }
}
