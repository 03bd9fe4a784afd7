using System.Runtime.CompilerServices;

namespace Dip.Tests;

/// <summary>
/// Points the registry stand-in at a store of this test run, and the WMI stand-in at a DMI folder of its own (where
/// each test writes the serial number the device would carry), before any test reads them.
/// </summary>
internal static class WindowsHost
{
    internal static readonly string Dmi = Directory.CreateTempSubdirectory("windows-host-dmi-").FullName;

    [ModuleInitializer]
    internal static void UseOwnStore()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Directory.CreateTempSubdirectory("windows-host-").FullName);
        Environment.SetEnvironmentVariable("WINDOWS_HOST_DMI", Dmi);
    }
}
