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
using Ixdalin.SelreDor.SDK.Configurations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.UI.About.DependencyInjection;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Components.Configurations;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Services;
using ServiceBus.Akka.WindowsPlatform.Configuration;

namespace UIModules.Tests;

/// <summary>
/// The Commander's node (this TestKit's system on SystemManagement@localhost:5373, made as 025 makes it) and the
/// UI's node made as 071's Startup makes it, with the About module registered. A probe on the Commander's pub-sub
/// answers for the DIP part.
/// </summary>
public sealed class AboutTests : global::Akka.TestKit.Xunit2.TestKit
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

    private IHost? _ui;

    public AboutTests() : base(CommanderSetup(), "SystemManagement")
    {
        AwaitCondition(() => Cluster.Get(Sys).SelfMember.Status == MemberStatus.Up, Wait);
        var resolver = DependencyResolver.For(Sys);
        Sys.ActorOf(resolver.Props<ServiceBusActor>(), nameof(ServiceBusActor));
        ServiceBus.Akka.Configuration.ActorRegistry.ConfigureActorRegistryServiceBus(global::Akka.Hosting.ActorRegistry.For(Sys), Sys, resolver.Resolver);
    }

    private static ActorSystemSetup CommanderSetup()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Directory.CreateTempSubdirectory("windows-host-").FullName);
        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.AddScoped(typeof(IRequestersPersistance), typeof(RequestersPersistance));
        services.ConfigureServiceCollectionServiceBusWindowsPlatform(new ConfigurationBuilder().Build());
        var scope = services.BuildServiceProvider().CreateScope();

        return BootstrapSetup.Create()
            .WithConfig(ConfigurationFactory.ParseString(CommanderHocon))
            .And(DependencyResolverSetup.Create(scope.ServiceProvider));
    }

    private IServiceProvider StartUi()
    {
        _ui = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                services.AddSelreDorUIComponents(context.Configuration);
                services.ConfigureAboutModule(context.Configuration);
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
        return _ui.Services;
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
    public void About_shows_the_device_details_the_Commander_maps()
    {
        var dip = CreateTestProbe();
        DistributedPubSub.Get(Sys).Mediator.Tell(new Subscribe(MapSystemHardware.TOPIC, dip.Ref), dip.Ref);
        dip.ExpectMsg<SubscribeAck>(Wait);
        var ui = StartUi();

        var viewModel = ui.GetRequiredService<IDivarIPDetailsViewModel>();
        var changed = 0;
        viewModel.PropertyChanged += (_, _) => Interlocked.Increment(ref changed);

        var request = dip.ExpectMsg<MapSystemHardware>(Wait);
        DistributedPubSub.Get(Sys).Mediator.Tell(new Publish(MappedSystemHardware.TOPIC,
            new MappedSystemHardware(request.CorrelationId, new SystemHardwareDetails("Maker", "SN-000123", "Model",
                "DIP71A0001", "DIVAR-IP", "CPU", "16 GB", "all-in-one", "DIVAR IP all-in-one", "DIP-7180-8HD"))));

        AwaitCondition(() => Volatile.Read(ref changed) == 1, Wait);
        Assert.Equal("DIVAR-IP", viewModel.ComputerName);
        Assert.Equal("SN-000123", viewModel.SerialNumber);
        Assert.Equal("DIVAR IP all-in-one", viewModel.FamilyName);
        Assert.Equal("DIP-7180-8HD", viewModel.CommercialTypeNumber);
        Assert.Equal("all-in-one", viewModel.Icon);
    }
}
