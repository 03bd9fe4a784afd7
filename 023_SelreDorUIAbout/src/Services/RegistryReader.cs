/*
 * Reads a value under HKEY_LOCAL_MACHINE as a string, giving null when the subkey or value is
 * absent.
 */
using Microsoft.Win32;

namespace SelreDor.UI.About.Services;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal sealed class RegistryReader : IRegistryReader
{
    public string Read(string subKey, string value)
    {
        // The key handle is disposed when Read returns.
        using var key = Registry.LocalMachine.OpenSubKey(subKey);
        return key?.GetValue(value)?.ToString();
    }
}
