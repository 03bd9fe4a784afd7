using System.Runtime.CompilerServices;

namespace WindowsPlatform.Tests;

/// <summary>
/// Points the registry stand-in at a store of this test run before any test reads it.
/// </summary>
internal static class WindowsHost
{
    [ModuleInitializer]
    internal static void UseOwnStore() =>
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Directory.CreateTempSubdirectory("windows-host-").FullName);
}
