/*
 * Renames the computer through WMI by calling Rename on the Win32_ComputerSystem instance that
 * matches the current machine name.
 */
using Microsoft.Win32;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using System.Management;
using System.Runtime.Versioning;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

[SupportedOSPlatform("windows")]
internal sealed class WmiHostNameService : IHostNameService
{
    public bool TryRename(string newName)
    {
        try
        {
            using var managementObject = new ManagementObject($"Win32_ComputerSystem.Name='" + Environment.MachineName + "'");

            managementObject.Scope.Options.EnablePrivileges = true;

            // The new name goes first; the two null entries fill Rename's remaining parameters.
            var methodParams = new object[] { newName, null, null };

            var renameResult = managementObject.InvokeMethod("Rename", methodParams)?.ToString();

            // A positive return code means failure; 0, a null result or text that is not a number
            // count as success, and any exception gives false.
            return !(int.TryParse(renameResult, out int result) && result > 0);
        }
        catch
        {
            return false;
        }
    }
}
