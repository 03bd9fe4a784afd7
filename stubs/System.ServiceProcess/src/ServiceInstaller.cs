// Stand-in for System.ServiceProcess.ServiceInstaller (.NET Framework), with the members the product calls: removing
// a service deletes its key under HKLM\SYSTEM\CurrentControlSet\Services, which is what the stand-in's
// ServiceController reads, and its event log source under Services\EventLog\Application. Built for net48 only.
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace System.ServiceProcess;

public class ServiceInstaller : IDisposable
{
    private const string SERVICES_PATH = @"SYSTEM\CurrentControlSet\Services";

    public InstallContext Context { get; set; }

    public string ServiceName { get; set; }

    /// <summary>
    /// A service that is not installed throws, as deleting it from the service control manager does.
    /// </summary>
    public void Uninstall(IDictionary savedState)
    {
        using var services = Registry.LocalMachine.OpenSubKey(SERVICES_PATH, true);
        if (services?.OpenSubKey(ServiceName) == null)
            throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
        services.DeleteSubKeyTree(ServiceName);
        using var application = services.OpenSubKey(@"EventLog\Application", true);
        application?.DeleteSubKeyTree(ServiceName, false);
    }

    public void Dispose()
    {
    }
}
