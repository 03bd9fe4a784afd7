/*
 * Runs the health monitor's actors in a one-node cluster and checks what they publish over
 * distributed pub-sub. The static Setup builds the configuration and the cluster system first. The
 * constructor then starts the Commander's remote system and writes its PlatformInfo path and this
 * test's log path into that same configuration. Only after that does it join the cluster and, once
 * this node is Up, create the actors. Each test writes the log, subscribes the TestActor to one
 * topic and waits for the matching message.
 */
using System.Globalization;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using HealthMonitor.Akka.Messages.Commands;
using HealthMonitor.Akka.Messages.Events;
using HealthMonitor.Service;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace HealthMonitor.Tests;

/// <summary>
/// The health monitor's actors as its start creates them, from its shipped appsettings.json (the log file and the
/// intervals pointed at this test), in a node of their own; the Installation Commander's "/user/PlatformInfo" lives in
/// a second actor system, reached over remoting as the start reaches the Commander's.
/// </summary>
public class HealthMonitorActorsTests : global::Akka.TestKit.Xunit2.TestKit
{
    /// <summary>
    /// PROVIDER becomes cluster for the test's node and remote for the Commander's. Binding
    /// System.Object to Hyperion sends every message type across remoting with it, and port 0 gives
    /// each system a free port.
    /// </summary>
    private const string NodeConfig = @"
        akka.actor.provider = PROVIDER
        akka.actor.serializers.hyperion = ""Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion""
        akka.actor.serialization-bindings { ""System.Object"" = hyperion }
        akka.remote.dot-netty.tcp { hostname = localhost, port = 0 }";

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own temporary folder and log
    /// file.
    /// </summary>
    private readonly string _logFile = Path.Combine(Directory.CreateTempSubdirectory("superdoctor-").FullName, "log.csv");
    private readonly ActorSystem _commander;

    public HealthMonitorActorsTests() : base(Setup(out var configuration), "SystemManagement")
    {
        _commander = ActorSystem.Create("SystemManagement", CommanderSetup());
        _commander.ActorOf(DependencyResolver.For(_commander).Props<WindowsPlatformActor>(), "PlatformInfo");
        var commanderAddress = ((ExtendedActorSystem)_commander).Provider.DefaultAddress;
        // Both systems are named SystemManagement and differ only by port, so the path is built
        // from the Commander's actual address.
        configuration["PlatformInfoPath"] = $"{commanderAddress}/user/PlatformInfo";
        configuration["SuperDoctor:LogFile:Path"] = _logFile;

        Cluster.Get(Sys).Join(Cluster.Get(Sys).SelfAddress);
        // The actors are created only after this node is a cluster member that is Up; the
        // 20-second bound makes a join that never completes fail the test.
        AwaitCondition(() => Cluster.Get(Sys).State.Members.Any(m => m.Status == MemberStatus.Up), TimeSpan.FromSeconds(20));
        HealthMonitorActors.Create(Sys, configuration);
    }

    private static ActorSystemSetup Setup(out IConfigurationRoot configuration)
    {
        // One-second intervals override the shipped ones, so readings and pings arrive well within
        // the 20-second waits below.
        configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["HealthMonitor:PoolingInterval"] = "00:00:01",
                ["HealthMonitor:PingInterval"] = "00:00:01",
            })
            .Build();
        var services = new ServiceCollection().AddHealthMonitorServices(configuration).BuildServiceProvider();
        return BootstrapSetup.Create().WithConfig(ConfigurationFactory.ParseString(NodeConfig.Replace("PROVIDER", "cluster")))
            .And(DependencyResolverSetup.Create(services));
    }

    /// <summary>
    /// The registrations of 025's WindowsPlatformConfiguration, resolved from one scope as its InitializationService does.
    /// </summary>
    private static ActorSystemSetup CommanderSetup()
    {
        var services = new ServiceCollection();
        services.AddScoped(typeof(IWindowsPlatformActorFactory), typeof(WindowsPlatformActorFactory));
        services.AddScoped(typeof(IHardwareInfoService), typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService), typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService), typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService), typeof(WindowsSoftwareInfoService));
        // Every service is scoped and resolved from this one scope, which is never disposed, so
        // each is a single instance for the Commander system's lifetime.
        var scope = services.BuildServiceProvider().CreateScope();
        return BootstrapSetup.Create().WithConfig(ConfigurationFactory.ParseString(NodeConfig.Replace("PROVIDER", "remote")))
            .And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    private void Subscribe(string topic)
    {
        DistributedPubSub.Get(Sys).Mediator.Tell(new Subscribe(topic, TestActor));
        // Waiting for the ack means the mediator holds the subscription before anything is
        // published, so no message is lost to that race.
        ExpectMsg<SubscribeAck>();
    }

    [Fact]
    public void The_log_s_latest_readings_and_the_platform_s_uptime_are_published_as_wanted_metrics()
    {
        // There are two data rows and only the later one (45, 3100) is expected. Vcore, though a
        // column of the log, must be absent from the published readings.
        File.WriteAllLines(_logFile, [
            "Date,Time,CPU Temp,FAN1,Vcore",
            "2026/05/04,10:00:00,41(OK),3000(OK),1.2(OK)",
            "2026/05/04,10:01:00,45(OK),3100(Warning),1.2(OK)"]);
        Subscribe(nameof(MetricsReadingUpdated));

        // FishForMessage skips readings from other providers until one from Super_Doctor arrives.
        var sensors = FishForMessage<MetricsReadingUpdated>(m => m.Provider == "Super_Doctor", TimeSpan.FromSeconds(20));
        Assert.Equal(["CPU Temp", "FAN1"], sensors.Readings.Keys.Order());
        var cpu = sensors.Readings["CPU Temp"];
        Assert.Equal(("45", "OK", "Celsius"), (cpu.Value, cpu.Rating, cpu.Metric.Unit));
        var fan = sensors.Readings["FAN1"];
        Assert.Equal(("3100", "Warning", "Rotations Per Minute"), (fan.Value, fan.Rating, fan.Metric.Unit));

        var system = FishForMessage<MetricsReadingUpdated>(m => m.Provider == "Operation_System", TimeSpan.FromSeconds(20));
        var upTime = Assert.Single(system.Readings).Value;
        Assert.Equal(("Up_Time", "Hours"), (upTime.Metric.Name, upTime.Metric.Unit));
        // The first field of /proc/uptime is seconds since boot, so dividing by 3600 gives hours.
        // The ±0.05 h range allows 3 minutes of difference, and the published value is parsed in
        // the current culture.
        var bootedHoursAgo = double.Parse(File.ReadAllText("/proc/uptime").Split(' ')[0], CultureInfo.InvariantCulture) / 3600;
        Assert.InRange(double.Parse(upTime.Value, CultureInfo.CurrentCulture), bootedHoursAgo - 0.05, bootedHoursAgo + 0.05);
    }

    [Fact]
    public void Providers_available_are_answered_with_the_state_and_the_wanted_metrics_in_their_categories()
    {
        File.WriteAllLines(_logFile, ["Date,Time,CPU Temp,FAN1,Vcore", "2026/05/04,10:00:00,41(OK),3000(OK),1.2(OK)"]);
        Subscribe(nameof(MappedProviderAvailable));

        // The providers actor subscribes as it starts: the request is published until it is answered.
        var request = new MapProvidersAvailable();
        MappedProviderAvailable? reply = null;
        // The test makes at most 20 one-second tries. A publish sent before the providers actor
        // has subscribed is lost, so the next try repeats it.
        for (var attempt = 0; reply is null && attempt < 20; attempt++)
        {
            DistributedPubSub.Get(Sys).Mediator.Tell(new Publish(nameof(MapProvidersAvailable), request));
            reply = ReceiveOne(TimeSpan.FromSeconds(1)) as MappedProviderAvailable;
        }

        Assert.NotNull(reply);
        // The reply must echo the request's RequestorId, and with a single data row the CPU value
        // is 41.
        Assert.Equal((request.RequestorId, "Super_Doctor"), (reply.RequestorId, reply.Provider));
        Assert.Equal("RUNNING", reply.Status.Ok.State.Name);
        Assert.Equal(["CPU Temp", "FAN1"], reply.Status.Ok.Metrics.Keys.Order());
        Assert.Equal(("41", "Temperature"), (reply.Status.Ok.Metrics["CPU Temp"].Value, reply.Status.Ok.Metrics["CPU Temp"].Metric.Category));
        Assert.Equal("Fan", reply.Status.Ok.Metrics["FAN1"].Metric.Category);
    }

    protected override void Dispose(bool disposing)
    {
        // The Commander's system is shut down here, before the base class shuts down Sys.
        _commander.Terminate().Wait(TimeSpan.FromSeconds(10));
        base.Dispose(disposing);
    }
}
