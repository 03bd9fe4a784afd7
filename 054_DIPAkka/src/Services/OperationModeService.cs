/*
 * Stores and reads the DIP operation mode as a string value in the local-machine registry on
 * Windows. Only names in a fixed allow-list are written.
 */
using System.Runtime.Versioning;
using DIP.Akka.Services.Contract;
using Microsoft.Win32;

namespace DIP.Akka.Services;

public class OperationModeService : IOperationModeService
{
    private const string DIP_OPERATION_MODE_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
    private const string DIP_OPERATION_MODE_KEY = "DIPOperationMode";

    [SupportedOSPlatform("windows")]
    public void SetOperationMode(string name)
    {
        // Names outside this list are ignored without error; the match is case-sensitive, so
        // "gartevo" is not stored.
        if (_validOperationModes.Contains(name))
        {
            Registry.SetValue(DIP_OPERATION_MODE_PATH, DIP_OPERATION_MODE_KEY, name);
        }
    }

    [SupportedOSPlatform("windows")]
    public string GetOperationMode()
    {
        // GetValue returns null when the key is absent and the supplied empty default when only
        // the value is absent. Both cases end as an empty string.
        var value = Registry.GetValue(DIP_OPERATION_MODE_PATH, DIP_OPERATION_MODE_KEY, string.Empty);

        return value?.ToString() ?? string.Empty;
    }

    readonly List<string> _validOperationModes = new()
    {
        "GARTEVO",
        "VRM",
        "iSCSI"
    };
}
