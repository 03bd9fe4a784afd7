using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Cluster.Hosting;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.Remote.Hosting;
using Akka.Serialization;
using Akka.TestKit;
using Ixdalin.SelreDor.SDK.Configurations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Services;
using ServiceBus.Akka.WindowsPlatform.Configuration;

namespace Tests.Shared;

/// <summary>
/// The Commander's node (this TestKit's system on SystemManagement@localhost:5373, the address the UI's SDK names,
/// with the service bus that 025's InitializationService starts) and, where a test needs it, the UI's node on
/// localhost:5377 made as 071's Startup makes it. Linked into the test projects that run the UI against the Commander.
/// </summary>
public abstract class CommanderNodeTestKit : Akka.TestKit.Xunit2.TestKit
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    private const string CommanderHocon = """
        akka.actor.provider = cluster
        akka.remote.dot-netty.tcp.hostname = localhost
        akka.remote.dot-netty.tcp.port = 5373
        akka.cluster.seed-nodes = ["akka.tcp://SystemManagement@localhost:5373"]
        akka.actor.serializers.hyperion = "Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion"
        akka.actor.serialization-bindings { "System.Object" = hyperion }
        """;

    private IHost? _ui;

    protected CommanderNodeTestKit() : base(CommanderSetup(), "SystemManagement")
    {
        AwaitCondition(() => Cluster.Get(Sys).SelfMember.Status == MemberStatus.Up, Wait);

        // 025's InitializationService: the ServiceBusActor, then the one line that joins 014's registration.
        var resolver = DependencyResolver.For(Sys);
        Sys.ActorOf(resolver.Props<ServiceBusActor>(), nameof(ServiceBusActor));
        ServiceBus.Akka.Configuration.ActorRegistry.ConfigureActorRegistryServiceBus(global::Akka.Hosting.ActorRegistry.For(Sys), Sys, resolver.Resolver);
    }

    /// <summary>
    /// The Commander's services as 025's Program registers them, with 001's registration added, over a Windows host
    /// of each test's own.
    /// </summary>
    private static ActorSystemSetup CommanderSetup()
    {
        var host = Directory.CreateTempSubdirectory("windows-host-").FullName;
        Environment.SetEnvironmentVariable("WINDOWS_HOST", host);
        // The native stand-ins (stubs/WindowsNative) read the process environment, which .NET's SetEnvironmentVariable
        // does not reach off Windows.
        if (!OperatingSystem.IsWindows()) setenv("WINDOWS_HOST", host, 1);
        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.AddScoped(typeof(IRequestersPersistance), typeof(RequestersPersistance));
        services.ConfigureServiceCollectionServiceBusWindowsPlatform(new ConfigurationBuilder().Build());
        var scope = services.BuildServiceProvider().CreateScope();

        return BootstrapSetup.Create()
            .WithConfig(ConfigurationFactory.ParseString(CommanderHocon))
            .And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    [System.Runtime.InteropServices.DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// The UI's node as 071's Startup makes it: Hyperion for every message, the SDK's services and its subscription
    /// and peer-to-peer actors, and the modules and actors of the part under test; returned once it is Up.
    /// </summary>
    protected IServiceProvider StartUi(
        Action<HostBuilderContext, IServiceCollection> modules,
        Action<ActorSystem, IActorRegistry, IDependencyResolver>? actors = null,
        IConfiguration? settings = null)
    {
        _ui = Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration(builder => { if (settings is not null) builder.AddConfiguration(settings); })
            .ConfigureServices((context, services) =>
            {
                modules(context, services);
                services.AddAkka("SystemManagementUI", (builder, provider) =>
                {
                    builder.WithCustomSerializer("hyperion", new[] { typeof(object) }, actorSystem => new HyperionSerializer(actorSystem))
                        .WithActors((system, registry, resolver) =>
                        {
                            actors?.Invoke(system, registry, resolver);
                            Ixdalin.SelreDor.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorSDKSubscription(registry, system, resolver);
                            Ixdalin.SelreDor.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorSDKPeerToPeer(registry, system, resolver);
                        })
                        .WithClustering(new ClusterOptions { SeedNodes = new[] { "akka.tcp://SystemManagementUI@localhost:5377" } })
                        .WithRemoting(hostname: "localhost", port: 5377);
                });
                services.ConfigureServiceCollectionSelreDorSDK(context.Configuration);
            })
            .Build();
        _ui.Start();
        var system = _ui.Services.GetRequiredService<ActorSystem>();
        AwaitCondition(() => Cluster.Get(system).SelfMember.Status == MemberStatus.Up, Wait);
        return _ui.Services;
    }

    /// <summary>A probe on the system's pub/sub, returned once the mediator has acknowledged its subscription.</summary>
    protected TestProbe SubscribedProbe(ActorSystem system, string topic)
    {
        var probe = CreateTestProbe(system);
        DistributedPubSub.Get(system).Mediator.Tell(new Subscribe(topic, probe.Ref), probe.Ref);
        probe.ExpectMsg<SubscribeAck>(Wait);
        return probe;
    }

    /// <summary>
    /// The Commander's device side for one request: a probe on its topic answers each request with the reply made from
    /// it, published on the reply's topic.
    /// </summary>
    protected void Answer<TRequest>(string topic, Func<TRequest, (string Topic, object Reply)> reply)
    {
        var mediator = DistributedPubSub.Get(Sys).Mediator;
        SubscribedProbe(Sys, topic).SetAutoPilot(new DelegateAutoPilot((_, message) =>
        {
            if (message is TRequest request)
            {
                var (replyTopic, answer) = reply(request);
                mediator.Tell(new Publish(replyTopic, answer));
            }
            return AutoPilot.KeepRunning;
        }));
    }

    protected override void AfterAll()
    {
        if (_ui is not null)
        {
            _ui.StopAsync().Wait(Wait);
            _ui.Dispose();
        }
        base.AfterAll();
    }
}
