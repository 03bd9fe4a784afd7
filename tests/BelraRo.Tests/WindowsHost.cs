using System.Runtime.CompilerServices;

namespace BelraRo.Tests;

/// <summary>
/// Points the Windows host stand-ins (registry) at a store of this test run before any test reads them.
/// </summary>
internal static class WindowsHost
{
    [ModuleInitializer]
    internal static void UseOwnStore() =>
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Directory.CreateTempSubdirectory("windows-host-").FullName);
}
