/*
 * Runs the package's installation-validation and clean-up custom actions through an InstallerHost
 * that each test creates and disposes. Each test first seeds registry values, service entries and
 * app folders. It then checks the action's result string, its output text and what the action left
 * in the registry and file system. The validation theory starts every required service except at
 * most one. The clean-up fact runs the action inside a fresh user and PID namespace that already
 * holds one running executor process.
 */
namespace CustomActions.Tests;

/// <summary>
/// The System Manager package's custom actions (031) as Windows Installer runs them, here the example host under Mono.
/// </summary>
public class PackageTests
{
    /// <summary>
    /// Key that both tests seed values under. The validation theory expects its IsSuperMicroDip
    /// value to be gone after the action, whatever the result.
    /// </summary>
    private const string ServiceKey = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

    /// <summary>
    /// Every name here gets a service entry in the validation theory, and all of them are started
    /// except the one named by the stopped parameter.
    /// </summary>
    private static readonly string[] RequiredServices =
        ["Ixdalin.SelreDor.Executor", "Ixdalin.SelreDor.Commander", "Ixdalin.CameraConfiguration", "Ixdalin.ConfigurationProvider", "mosquitto"];

    /// <summary>
    /// The null row starts every service and expects Success. Each other row leaves one named
    /// service stopped and expects Failure plus the rollback message.
    /// </summary>
    [Theory]
    [InlineData(null, "Success")]
    [InlineData("Ixdalin.CameraConfiguration", "Failure")]
    [InlineData("mosquitto", "Failure")]
    public void SelreDorInstallationValidation_needs_every_required_service_running(string? stopped, string expected)
    {
        using var host = new InstallerHost();
        // Seeded so the assertion after the run can show the action deletes this value on both the
        // success and the failure rows.
        host.SetValue(ServiceKey, "IsSuperMicroDip", "0");
        foreach (var name in RequiredServices)
        {
            // Registered for every name, so a stopped service still has its entry and only its
            // running state differs.
            var program = host.Service(name);
            if (name != stopped)
                host.Start(program);
        }

        // Properties are passed as NAME=value pairs.
        var (output, result) = host.Run(InstallerHost.PackageCA, "SelreDorInstallationValidation", ["INSTALLUI=0", "INSTALLCLOUDCONNECTOR=0"]);

        Assert.Equal(expected, result);
        Assert.Null(host.GetValue(ServiceKey, "IsSuperMicroDip"));
        // Only the failing rows match the rollback text, since the success row prints no such
        // message.
        if (stopped != null)
            Assert.Contains("Error: Bad installation, rolling back.", output);
    }

    /// <summary>
    /// Runs in its own process namespace, so the processes it kills by name are only the ones started there.
    /// </summary>
    [Fact]
    public void CleanUp_stops_and_removes_the_products_services_packages_and_registry_entries()
    {
        using var host = new InstallerHost();
        // Only the executor's program is kept, because it is started inside the namespace below.
        // The health monitor gets an entry but no process, and Other.Service is a control entry
        // that must survive.
        var executor = host.Service("Ixdalin.SelreDor.Executor");
        host.Service("Ixdalin.HealthMonitor");
        host.Service("Other.Service");
        // The event-log source and the support flag are seeded here so the asserts can show the
        // action deletes them.
        host.SetValue(@"SYSTEM\CurrentControlSet\Services\EventLog\Application\GatewayAdminSvc", "EventMessageFile", "gatewayadminsvc.dll");
        host.SetValue(@"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\Ixdalin Video Management System", "SupportSystemManagement", 1);
        // OnGoingOperation and RemainingCommands must be removed while LegacyDIP under the same
        // key stays "0", so the action deletes single values, not the whole key.
        host.SetValue(ServiceKey, "OnGoingOperation", "Install");
        host.SetValue(ServiceKey, "RemainingCommands", 3);
        host.SetValue(ServiceKey, "LegacyDIP", "0");
        // Two product folders and one unrelated folder, each with a current manifest, so the
        // asserts can show that only the product folders are deleted.
        foreach (var app in new[] { "selredor-executor", "mosquitto", "other-app" })
        {
            Directory.CreateDirectory(Path.Combine(host.Root, "scoop", "apps", app, "current"));
            File.WriteAllText(Path.Combine(host.Root, "scoop", "apps", app, "current", "manifest.json"), "{\"version\": \"1.0.0\"}");
        }

        // unshare maps the caller to root in a new user namespace with its own PID namespace and
        // /proc. sh then starts the executor program, passed as $0, with the argument 120 in the
        // background, and replaces itself with whatever arguments follow.
        var (output, result) = host.Run(InstallerHost.PackageCA, "CleanUp", [],
            "unshare", "--user", "--map-root-user", "--pid", "--fork", "--mount-proc", "sh", "-c", "\"$0\" 120 & exec \"$@\"", executor);

        Assert.Equal("Success", result);
        // The action's output is the failure message, so a missing removal shows what the action
        // printed.
        Assert.False(host.KeyExists(InstallerHost.ServiceKey("Ixdalin.SelreDor.Executor")), output);
        Assert.False(host.KeyExists(InstallerHost.ServiceKey("Ixdalin.HealthMonitor")));
        Assert.True(host.KeyExists(InstallerHost.ServiceKey("Other.Service")));
        Assert.False(host.KeyExists(@"SYSTEM\CurrentControlSet\Services\EventLog\Application\GatewayAdminSvc"));
        Assert.Null(host.GetValue(@"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\Ixdalin Video Management System", "SupportSystemManagement"));
        Assert.Null(host.GetValue(ServiceKey, "OnGoingOperation"));
        Assert.Null(host.GetValue(ServiceKey, "RemainingCommands"));
        Assert.Equal("0", host.GetValue(ServiceKey, "LegacyDIP"));
        Assert.False(Directory.Exists(Path.Combine(host.Root, "scoop", "apps", "selredor-executor")));
        Assert.False(Directory.Exists(Path.Combine(host.Root, "scoop", "apps", "mosquitto")));
        Assert.True(Directory.Exists(Path.Combine(host.Root, "scoop", "apps", "other-app")));
    }
}
