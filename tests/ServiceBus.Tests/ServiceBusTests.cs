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
using Ixdalin.Foundation;
using Ixdalin.SelreDor.SDK.Configurations;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Features.Operation.Actors;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Operation.Messages.Events;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ServiceBus.Akka;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using ServiceBus.Akka.Messages.Commands;
using ServiceBus.Akka.Messages.Events;
using ServiceBus.Akka.Services;
using ServiceBus.Akka.WindowsPlatform.Configuration;
using Ixdalin.SelreDor.SDK.Messages.Commands;
using Ixdalin.SelreDor.SDK.Messages.Events;
using DownloadDetails = ServiceBus.Akka.Features.Subscription.Messages.Events.DownloadDetails;
using SdkInstallationStatus = Ixdalin.SelreDor.SDK.InstallationStatus;

namespace ServiceBus.Tests;

/// <summary>
/// The Commander's actor system (this TestKit's system, made as 025's InitializationService makes it, on
/// SystemManagement@localhost:5373, the address the SDK names) and, where a test needs it, a UI node made as
/// 071's Startup makes it. A probe on the Commander's pub-sub stands in for the parts that answer the bus
/// (the platform and DIP parts).
/// </summary>
public sealed class ServiceBusTests : global::Akka.TestKit.Xunit2.TestKit
{
    private const string CommanderHocon = """
        akka.actor.provider = cluster
        akka.remote.dot-netty.tcp.hostname = localhost
        akka.remote.dot-netty.tcp.port = 5373
        akka.cluster.seed-nodes = ["akka.tcp://SystemManagement@localhost:5373"]
        akka.actor.serializers.hyperion = "Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion"
        akka.actor.serialization-bindings { "System.Object" = hyperion }
        """;

    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    private readonly IActorRef _mediator;
    private readonly DependencyResolver _resolver;
    private IHost? _ui;

    public ServiceBusTests() : base(CommanderSetup(), "SystemManagement")
    {
        _mediator = DistributedPubSub.Get(Sys).Mediator;
        _resolver = DependencyResolver.For(Sys);
        AwaitCondition(() => Cluster.Get(Sys).SelfMember.Status == MemberStatus.Up, Wait);

        // 025's InitializationService: the ServiceBusActor, then the one line that joins 014's registration.
        Sys.ActorOf(_resolver.Props<ServiceBusActor>(), nameof(ServiceBusActor));
        ServiceBus.Akka.Configuration.ActorRegistry.ConfigureActorRegistryServiceBus(global::Akka.Hosting.ActorRegistry.For(Sys), Sys, _resolver.Resolver);
    }

    /// <summary>
    /// The Commander's services as 025's Program registers them, with 001's registration added; each test
    /// gets a registry of its own.
    /// </summary>
    private static ActorSystemSetup CommanderSetup()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Directory.CreateTempSubdirectory("windows-host-").FullName);
        var configuration = new ConfigurationBuilder().Build();
        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.AddScoped(typeof(IRequestersPersistance), typeof(RequestersPersistance));
        services.ConfigureServiceCollectionServiceBusWindowsPlatform(configuration);
        var scope = services.BuildServiceProvider().CreateScope();

        return BootstrapSetup.Create()
            .WithConfig(ConfigurationFactory.ParseString(CommanderHocon))
            .And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    /// <summary>
    /// The UI's node as 071's Startup makes it: Hyperion for every message, the SDK's services and its
    /// subscription and peer-to-peer actors.
    /// </summary>
    private (ActorSystem System, IActorRegistry Registry) StartUi()
    {
        _ui = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                services.AddAkka("SystemManagementUI", (builder, provider) =>
                {
                    builder.WithCustomSerializer("hyperion", new[] { typeof(object) }, actorSystem => new HyperionSerializer(actorSystem))
                        .WithActors((system, registry, resolver) =>
                        {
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
        return (system, _ui.Services.GetRequiredService<IActorRegistry>());
    }

    private TestProbe SubscribedProbe(ActorSystem system, string topic)
    {
        var probe = CreateTestProbe(system);
        DistributedPubSub.Get(system).Mediator.Tell(new Subscribe(topic, probe.Ref), probe.Ref);
        probe.ExpectMsg<SubscribeAck>(Wait);
        return probe;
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

    [Fact]
    public async Task OperatingSystemMapper_of_the_UI_gets_the_operating_system_the_Commander_maps()
    {
        var platform = SubscribedProbe(Sys, MapOperatingSystem.TOPIC);
        var (_, registry) = StartUi();
        var correlationId = Guid.NewGuid();

        var answer = registry.Get<OperatingSystemMapper>()
            .Ask<DeviceOperatingSystemMapped>(new MapDeviceOperatingSystem(correlationId, Wait), Wait);

        var request = platform.ExpectMsg<MapOperatingSystem>(Wait);
        Assert.Equal(correlationId, request.CorrelationId);
        var installed = new DateTime(2024, 5, 1);
        _mediator.Tell(new Publish(MappedOperatingSystem.TOPIC, new MappedOperatingSystem(request.CorrelationId,
            Result.Ok<OperatingSystemDetails, Exception>(new OperatingSystemDetails("Windows 10 IoT", "10.0", "19044", "2364", installed)))));

        var mapped = await answer;
        Assert.Equal(correlationId, mapped.CorrelationId);
        Assert.True(mapped.Outcome.IsOk);
        Assert.Equal(new Ixdalin.SelreDor.SDK.Features.OperatingSystem.OperationSystemDetails("Windows 10 IoT", "10.0", "19044", "2364", installed), mapped.Outcome.Ok);
    }

    [Fact]
    public async Task DeviceOperationManager_of_the_UI_gets_the_operation_mode_and_its_errors_from_the_Commander()
    {
        var dip = SubscribedProbe(Sys, MapSystemOperationMode.TOPIC);
        var (_, registry) = StartUi();
        var manager = registry.Get<DeviceOperationManager>();

        var answer = manager.Ask<MappedDeviceOperationMode>(new MapDeviceOperationMode(Guid.NewGuid(), Wait), Wait);
        var request = dip.ExpectMsg<MapSystemOperationMode>(Wait);
        _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(request.CorrelationId, new SystemOperationModeDetails("Installing"))));
        var mapped = await answer;
        Assert.Equal(request.CorrelationId, mapped.CorrelationId);
        Assert.Equal("Installing", mapped.Outcome.Ok.OperationMode);

        // An error the Commander maps reaches the UI as the error outcome.
        answer = manager.Ask<MappedDeviceOperationMode>(new MapDeviceOperationMode(Guid.NewGuid(), Wait), Wait);
        request = dip.ExpectMsg<MapSystemOperationMode>(Wait);
        _mediator.Tell(new Publish(MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(request.CorrelationId, new InvalidOperationException("DIP not reachable"))));
        mapped = await answer;
        Assert.True(mapped.Outcome.IsError);
        Assert.Equal("DIP not reachable", mapped.Outcome.Error.Message);
    }

    [Fact]
    public void Subscriber_of_the_UI_receives_the_installation_status_the_Commander_pushes()
    {
        var (ui, _) = StartUi();
        var listener = SubscribedProbe(ui, InstallationStatusChanged.TOPIC);
        var status = new PackageInstallationStatusChanged(Guid.NewGuid(), "package-1", "package", "1.2.0", "Package",
            InstallationOperationStatus.DOWNLOADING, "downloading", "module", "1.2.1", "Module", 40, TimeSpan.FromMinutes(5),
            new DownloadDetails(120, 30, 45));

        // The subscriber signs on by itself once its node is up (it retries every 5 s); until then a push reaches no one.
        InstallationStatusChanged? pushed = null;
        AwaitCondition(() =>
        {
            _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, status));
            pushed = listener.ReceiveOne(TimeSpan.FromSeconds(1)) as InstallationStatusChanged;
            return pushed is not null;
        }, Wait + Wait);

        Assert.Equal(status.CorrelationId, pushed!.CorrelationId);
        Assert.Equal("package-1", pushed.InstallationCorrelationId);
        Assert.Equal(SdkInstallationStatus.DOWNLOADING, pushed.Status);
        Assert.Equal(("package", "1.2.0", "Package"), (pushed.Package.Name, pushed.Package.Version, pushed.Package.DisplayName));
        Assert.Equal("Module", pushed.SubPackage.DisplayName);
        Assert.Equal(new Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.DownloadDetails(120, 30, 45), pushed.DownloadDetails);
        Assert.Equal(40, pushed.Progress);
    }

    [Fact]
    public void ServiceBusActor_answers_a_requester_it_kept_in_the_registry_across_a_restart()
    {
        var dip = SubscribedProbe(Sys, nameof(CollectSystemOperationMode));
        var requester = CreateTestProbe();
        var serviceBus = Sys.ActorSelection("/user/" + nameof(ServiceBusActor)).ResolveOne(Wait).Result;

        serviceBus.Tell(new CollectOperationMode(Guid.NewGuid()), requester.Ref);
        var request = dip.ExpectMsg<CollectSystemOperationMode>(Wait);

        // A new ServiceBusActor (as after a restart of the service) loads the pending requester from the registry.
        Watch(serviceBus);
        Sys.Stop(serviceBus);
        ExpectTerminated(serviceBus, Wait);
        // The guardian frees the name a moment after the watcher hears of the stop.
        AwaitAssert(() => Sys.ActorOf(_resolver.Props<ServiceBusActor>(), nameof(ServiceBusActor)), Wait);

        // The new actor subscribes as it starts; the answer is published until it is there to relay it.
        OperationModeCollected? answer = null;
        AwaitCondition(() =>
        {
            _mediator.Tell(new Publish(nameof(SystemOperationModeCollected), new SystemOperationModeCollected(request.RequesterId, "Installing")));
            answer = requester.ReceiveOne(TimeSpan.FromSeconds(1)) as OperationModeCollected;
            return answer is not null;
        }, Wait);
        Assert.Equal(request.RequesterId, answer!.RequesterId);
        Assert.Equal("Installing", answer.Info.Ok);
    }
}
