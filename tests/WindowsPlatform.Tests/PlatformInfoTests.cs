/*
 * Runs the platform actor inside an Akka TestKit system and checks each query reply against what
 * the host itself reports. Each test instance builds its own actor system from Setup, whose
 * services Akka's dependency resolver uses to build the actor at /user/PlatformInfo; Ask then
 * reaches it by that path and waits synchronously. Some tests write registry values first, so
 * those writes must come before the query. The failure test instead builds an actor by hand around
 * a hardware service that throws, and expects the error to come back inside the reply.
 */
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.DependencyInjection;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Messages.Queries;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;

namespace WindowsPlatform.Tests;

/// <summary>
/// The Commander's platform actor: made as "/user/PlatformInfo" from the services the Commander registers, asked as
/// 019, 042, 051 and 054 ask it, answering with this machine's facts.
/// </summary>
public class PlatformInfoTests : Akka.TestKit.Xunit2.TestKit
{
    /// <summary>
    /// Shared by every Ask; if the actor does not answer within it, the Ask fails with a timeout
    /// exception instead of hanging the test.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    public PlatformInfoTests() : base(Setup(), "SystemManagement")
    {
        // The name must stay "PlatformInfo", because Ask looks the actor up by the path
        // "/user/PlatformInfo", not by a held reference.
        Sys.ActorOf(DependencyResolver.For(Sys).Props<WindowsPlatformActor>(), "PlatformInfo");
    }

    /// <summary>
    /// The registrations of 025's WindowsPlatformConfiguration, resolved from one scope as its InitializationService does.
    /// </summary>
    private static ActorSystemSetup Setup()
    {
        var services = new ServiceCollection();
        services.AddScoped(typeof(IWindowsPlatformActorFactory), typeof(WindowsPlatformActorFactory));
        services.AddScoped(typeof(IHardwareInfoService), typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService), typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService), typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService), typeof(WindowsSoftwareInfoService));
        // Akka resolves actor dependencies from this scope's provider, not from the root provider.
        var scope = services.BuildServiceProvider().CreateScope();
        return BootstrapSetup.Create().And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    /// <summary>
    /// GetAwaiter().GetResult() blocks and rethrows a failure unwrapped, so a timeout shows as
    /// itself rather than inside an AggregateException.
    /// </summary>
    private T Ask<T>(object query) =>
        Sys.ActorSelection("/user/PlatformInfo").Ask<T>(query, Timeout).GetAwaiter().GetResult();

    [Fact]
    public void Hardware_is_this_machine_as_wmi_gives_it()
    {
        var reply = Ask<MappedHardwareInfo>(new MapHardwareInfo());

        Assert.True(reply.Info.IsOk);
        Assert.Equal(Environment.MachineName, reply.Info.Ok.DNSHostName);
        Assert.False(string.IsNullOrEmpty(reply.Info.Ok.CPU));
        // The RAM text must be whole digits, one space, then "GB", for example "16 GB"; "15.9 GB"
        // or "16GB" fail.
        Assert.Matches(new Regex(@"^\d+ GB$"), reply.Info.Ok.RAM);
    }

    [Fact]
    public void Drives_and_network_interfaces_are_the_ones_dotnet_sees()
    {
        var drives = Ask<MappedHardwareDrivesInfo>(new MapHardwareDrivesInfo());
        var interfaces = Ask<MappedNetworkInterfacesInfo>(new MapNetworkInterfacesInfo());

        // Only fixed drives that are ready are compared; removable, network or not-ready drives
        // are ignored on both sides.
        var fixedDrives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && x.IsReady).ToList();
        Assert.Equal(fixedDrives.Select(x => x.Name).Order(), drives.Info.Ok.HardwareDrives.Keys.Order());
        // Integer division truncates, so a drive of 500,000,000,000 bytes must report 465, not
        // 466.
        Assert.All(fixedDrives, x => Assert.Equal(x.TotalSize / 1073741824, drives.Info.Ok.HardwareDrives[x.Name].SizeInGB));

        Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Select(x => x.Name).Order(), interfaces.Info.Ok.NetworkInterfaces.Keys.Order());
        // Single throws unless the host has exactly one loopback interface.
        var loopback = NetworkInterface.GetAllNetworkInterfaces().Single(x => x.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        Assert.Equal("127.0.0.1", interfaces.Info.Ok.NetworkInterfaces[loopback.Name].IPv4);
    }

    [Fact]
    public void Operating_system_comes_from_wmi_and_its_update_build_revision_from_the_registry()
    {
        // Written before the query so the actor reads this known value; the reply must carry it
        // back as the string "4651".
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR", 4651, RegistryValueKind.DWord);

        var reply = Ask<MappedOperationSystemInfo>(new MapOperationSystemInfo());

        // Exactly one operating system entry is allowed, and IsType demands that exact type, not a
        // derived one.
        var system = Assert.IsType<OperationSystemDetails>(Assert.Single(reply.Info.Ok.OperationSystems).Value);
        // Splits each line on its first '=' only, so PRETTY_NAME="Example OS 1.0" yields "Example
        // OS 1.0" once the quotes are trimmed; First throws if no PRETTY_NAME line exists.
        var release = File.ReadAllLines("/etc/os-release").Select(x => x.Split('=', 2)).First(x => x[0] == "PRETTY_NAME")[1].Trim('"');
        Assert.Equal(release, system.Name);
        Assert.Equal(File.ReadAllText("/proc/sys/kernel/osrelease").Trim(), system.Version);
        Assert.Equal("4651", system.UpdateBuildRevision);
        // Boot time is now minus uptime; with now at 1,000,000 and uptime 3,600 it is 996,400, and
        // the check accepts 996,340 to 996,460.
        var bootedAt = DateTimeOffset.Now.ToUnixTimeSeconds() - (long)Uptime().TotalSeconds;
        Assert.InRange(system.LastBootUpTimeStamp, bootedAt - 60, bootedAt + 60);
    }

    [Fact]
    public void Software_lists_the_uninstall_entries_and_installer_products_by_display_name()
    {
        var uninstall = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        var products = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products";
        Registry.SetValue($@"{uninstall}\Tool_is1", "DisplayName", "Tool");
        Registry.SetValue($@"{uninstall}\Tool_is1", "DisplayVersion", "2.1.0");
        Registry.SetValue($@"{uninstall}\Tool_is1", "Publisher", "Tool Makers");
        // This entry has a ParentKeyName and no DisplayName, and it must not appear among the
        // results.
        Registry.SetValue($@"{uninstall}\KB5034441", "ParentKeyName", "OperatingSystem");
        Registry.SetValue($@"{products}\5F1C2A0B\InstallProperties", "DisplayName", "Runtime");
        Registry.SetValue($@"{products}\5F1C2A0B\InstallProperties", "DisplayVersion", "8.0.3");
        Registry.SetValue($@"{products}\5F1C2A0B\InstallProperties", "Publisher", "Runtime Makers");

        var reply = Ask<MappedSoftwareInfo>(new MapSoftwareInfo());

        var softwares = reply.Info.Ok.Softwares;
        // Keys are display names, so only the two entries that have a DisplayName are expected.
        Assert.Equal(["Runtime", "Tool"], softwares.Keys.Order());
        Assert.Equal(("Tool", "2.1.0", "Tool Makers"), (softwares["Tool"].Name, softwares["Tool"].Version, softwares["Tool"].Publisher));
        Assert.Equal(("8.0.3", "Runtime Makers"), (softwares["Runtime"].Version, softwares["Runtime"].Publisher));
    }

    [Fact]
    public void Uptime_is_the_time_since_this_machine_started()
    {
        var reply = Ask<MappedUpTimeInfo>(new MapUpTimeInfo());

        // Uptime() is read separately for each bound, so the window also absorbs the time spent
        // between the reply and those reads.
        Assert.InRange(reply.UpTimeInSeconds.TotalSeconds, Uptime().TotalSeconds - 60, Uptime().TotalSeconds + 60);
    }

    [Fact]
    public void A_failing_query_is_answered_with_its_error()
    {
        // Built by hand, bypassing the service collection, so only the hardware service is
        // replaced.
        var factory = new WindowsPlatformActorFactory(new FailingHardwareInfoService(), new WindowsNetworkInfoService(),
            new WindowsSystemInfoService(), new WindowsSoftwareInfoService());
        // Left unnamed so it does not collide with the PlatformInfo actor the constructor already
        // made.
        var platform = Sys.ActorOf(WindowsPlatformActor.CreateProps(factory));

        var reply = platform.Ask<MappedHardwareInfo>(new MapHardwareInfo(), Timeout).GetAwaiter().GetResult();

        Assert.True(reply.Info.IsError);
        // The exception's message must come back as the reply's error, rather than the Ask
        // failing.
        Assert.Equal("Win32_Bios is not readable", reply.Info.Error.Message);
    }

    private static TimeSpan Uptime() =>
        TimeSpan.FromSeconds(double.Parse(File.ReadAllText("/proc/uptime").Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture));

    private sealed class FailingHardwareInfoService : IHardwareInfoService
    {
        public HardwareDetails GetHardwareInfo() => throw new InvalidOperationException("Win32_Bios is not readable");

        /// <summary>
        /// Throws without a message; the failure test asks only for hardware info.
        /// </summary>
        public IDictionary<string, HardwareDriveDetails> GetHardDriveInfos() => throw new InvalidOperationException();
    }
}
