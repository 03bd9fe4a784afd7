/*
 * Runs the health monitor as a separate dotnet process and checks over distributed pub-sub how its
 * Super_Doctor provider state follows the log file's modification time. This test's own actor
 * system stands for the Commander and holds PlatformInfo from the constructor on. Each test starts
 * the process, waits until both nodes are Up, subscribes to one topic and then changes the log
 * file.
 */
using System.Diagnostics;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using HealthMonitor.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;

namespace HealthMonitor.Tests;

/// <summary>
/// Starts the health monitor program with its shipped settings (the hardware monitor's log and the Commander's seed
/// pointed at this test) and joins its cluster as the Installation Commander does, holding the "/user/PlatformInfo"
/// that the Commander makes.
/// </summary>
public class HealthMonitorNodeTests : global::Akka.TestKit.Xunit2.TestKit
{
    /// <summary>
    /// The only seed is localhost:5375, while this node's own port is chosen free, so this node
    /// never seeds itself and joins only through a node listening there.
    /// </summary>
    private static readonly Config NodeConfig = ConfigurationFactory.ParseString(@"
        akka.actor.provider = cluster
        akka.actor.serializers.hyperion = ""Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion""
        akka.actor.serialization-bindings { ""System.Object"" = hyperion }
        akka.remote.dot-netty.tcp { hostname = localhost, port = 0 }
        akka.cluster.seed-nodes = [""akka.tcp://SystemManagement@localhost:5375""]");

    private readonly string _logFile = Path.Combine(Directory.CreateTempSubdirectory("superdoctor-").FullName, "log.csv");
    private Process? _healthMonitor;

    public HealthMonitorNodeTests() : base(Setup(), "SystemManagement")
    {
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
        var scope = services.BuildServiceProvider().CreateScope();
        return BootstrapSetup.Create().WithConfig(NodeConfig).And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    private void StartHealthMonitorAndJoin(string topic)
    {
        // This node takes the Commander's place in the seeds, so another cluster on :5373 is never joined.
        var commander = Cluster.Get(Sys).SelfAddress;
        // Each -- argument overrides a key of the shipped settings. The log path, the second seed
        // and the PlatformInfo path point at this test, and one-second intervals speed up the
        // checks.
        _healthMonitor = Process.Start(new ProcessStartInfo("dotnet",
            ["HealthMonitor.dll", $"--SuperDoctor:LogFile:Path={_logFile}", $"--SeedNodes:1={commander}",
             $"--PlatformInfoPath={commander}/user/PlatformInfo",
             "--HealthMonitor:PoolingInterval=00:00:01", "--HealthMonitor:PingInterval=00:00:01"])
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardOutput = true,
        })!;
        // Standard output is redirected and drained by an empty handler so the child never blocks
        // on a full pipe.
        _healthMonitor.OutputDataReceived += (_, _) => { };
        _healthMonitor.BeginOutputReadLine();

        var cluster = Cluster.Get(Sys);
        // Two members Up means the process has joined this node's cluster; the 40 seconds leave
        // time for the process to start.
        AwaitCondition(() => cluster.State.Members.Count(m => m.Status == MemberStatus.Up) == 2, TimeSpan.FromSeconds(40));
        DistributedPubSub.Get(Sys).Mediator.Tell(new Subscribe(topic, TestActor));
        ExpectMsg<SubscribeAck>();
    }

    [Fact]
    public void A_log_not_written_within_its_update_interval_turns_the_provider_down_until_it_is_written_again()
    {
        File.WriteAllLines(_logFile, ["Date,Time,CPU Temp", "2026/05/04,10:00:00,41(OK)"]);
        // The modification time is set an hour back, so the log already counts as not written
        // within its interval when the monitor starts.
        File.SetLastWriteTime(_logFile, DateTime.Now.AddHours(-1));

        StartHealthMonitorAndJoin(nameof(ProviderStateUpdated));

        FishForMessage<ProviderStateUpdated>(m => m.Provider == "Super_Doctor" && m.State.Name == "DOWN", TimeSpan.FromSeconds(30));
        // Touching the file again is what must bring the provider back to RUNNING.
        File.SetLastWriteTime(_logFile, DateTime.Now);
        FishForMessage<ProviderStateUpdated>(m => m.Provider == "Super_Doctor" && m.State.Name == "RUNNING", TimeSpan.FromSeconds(30));
    }

    protected override void Dispose(bool disposing)
    {
        if (_healthMonitor is not null)
        {
            // Kill(true) ends the whole process tree. _healthMonitor stays null when a test fails
            // before starting the process.
            _healthMonitor.Kill(true);
            _healthMonitor.WaitForExit();
            _healthMonitor.Dispose();
        }
        base.Dispose(disposing);
    }
}
