/*
 * Reads the installed product version from a fixed key under HKEY_LOCAL_MACHINE, wrapping the
 * synchronous registry read in an already completed task.
 */
using Microsoft.Win32;
using SelreDor.UI.About.Services;
using System.Runtime.Versioning;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

[SupportedOSPlatform("windows")]
internal sealed class RegistrySelreDorVersionService : ISelreDorVersionService
{
    private const string SYSTEM_MANAGEMENT_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

    private const string VERSION_NAME = "Version";

    public Task<string> GetVersionAsync()
    {
        using var registryKey = Registry.LocalMachine.OpenSubKey(SYSTEM_MANAGEMENT_PATH);
        // Yields null when the key or the Version value is absent; a value of another type is
        // turned into text with ToString.
        return Task.FromResult(registryKey?.GetValue(VERSION_NAME, null)?.ToString());
    }
}
