/*
 * Checks one install round trip between two Akka nodes in this process. The test kit's system
 * plays the Commander, and a UI node is built from the UI's own service and actor registrations
 * with settings held in memory. A probe subscribed on the Commander's pub-sub catches the install
 * command that choosing an operation mode produces. The test then publishes progress for that
 * command until the recording hub helper shows the matching status. The helper is the single
 * SoftwareHubHelper instance in the UI's container, so each notification the UI's actors hand the
 * hub is queued for the test to read.
 */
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
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Configurations;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.SignalR.Software;
using ServiceBus.Akka;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using ServiceBus.Akka.Services;
using ServiceBus.Akka.WindowsPlatform.Configuration;
using InstallationStatusChangedEvent = SelreDor.UI.Akka.Features.Installation.Actors.InstallerActor.InstallationStatusChangedEvent;
using InstallOperationModeCommand = SelreDor.UI.Akka.Features.Installation.Actors.InstallerActor.InstallOperationModeCommand;
using OperationModeItem = SelreDor.UI.Akka.DTOs.OperationModeItem;
using SdkInstallationStatus = Ixdalin.SelreDor.SDK.InstallationStatus;
using Tests.Shared;

namespace UIAkka.Tests;

/// <summary>
/// The software hub helper as 071 registers it, recording what the notify actor hands it.
/// </summary>
public sealed class RecordingSoftwareHubHelper(IHubContext<SoftwareHub> hubContext) : SoftwareHubHelper(hubContext)
{
    /// <summary>
    /// This is a concurrent queue because the UI's actors enqueue from their own threads while the
    /// test polls. It keeps all three kinds of update in arrival order, and nothing here clears it.
    /// </summary>
    public System.Collections.Concurrent.ConcurrentQueue<object> Updates { get; } = new();

    /// <summary>
    /// Each override records the update first and then calls the base, so the hub still sends what
    /// it would without the recording.
    /// </summary>
    public override Task NotifyInstallationUpdatedAsync<T>(T package)
    {
        Updates.Enqueue(package!);
        return base.NotifyInstallationUpdatedAsync(package);
    }

    public override Task NotifyAvailableInstallerAsync<T>(T package)
    {
        Updates.Enqueue(package!);
        return base.NotifyAvailableInstallerAsync(package);
    }

    public override Task NotifyAvailableOperationModeAsync<T>(T operationMode)
    {
        Updates.Enqueue(operationMode!);
        return base.NotifyAvailableOperationModeAsync(operationMode);
    }
}

/// <summary>
/// The Commander's node (this TestKit's system on SystemManagement@localhost:5373, with 014's service bus as 025
/// starts it; a probe on its pub-sub plays the installation domain) and the UI's node made as 071's Startup makes
/// it, with 058's services and actors.
/// </summary>
public sealed class OperationModeInstallTests : CommanderNodeTestKit
{
    /// <summary>
    /// This is the Commander's mediator, through which the test publishes as the installation
    /// domain.
    /// </summary>
    private readonly IActorRef _mediator;

    public OperationModeInstallTests()
    {
        _mediator = DistributedPubSub.Get(Sys).Mediator;
    }

    /// <summary>
    /// The UI's settings sections that 058's options bind (the values the UI's appsettings gives them).
    /// </summary>
    private static IConfiguration UiSettings(string localRepository) => new ConfigurationBuilder()
        .AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Installer:LocalRepositoryPath"] = localRepository,
            ["Installer:DefaultTimeout"] = "00:10:00",
            ["Reboot:ShutdownFileName"] = "shutdown.exe",
            ["Reboot:ShutdownParameter"] = "/r /t 0",
            ["ReleaseNotes:FilenamePrefix"] = "ReleaseNotes",
        })
        .Build();

    private (ActorSystem System, IServiceProvider Services) StartUi(string localRepository)
    {
        var ui = StartUi((context, services) =>
            {
                // The factory on the next line hands the UI this same instance as its
                // SoftwareHubHelper. A second, type-based registration would create a second
                // recorder that the test never reads.
                services.AddSingleton<RecordingSoftwareHubHelper>();
                services.AddSingleton<SoftwareHubHelper>(provider => provider.GetRequiredService<RecordingSoftwareHubHelper>());
                services.AddSingleton<ICloudConnectorHubHelper, CloudConnectorHubHelper>();
                // This supplies the IHubContext<SoftwareHub> that the helper's constructor takes.
                services.AddSignalR();
                services.ConfigureServiceCollectionSecurityManager();
                services.ConfigureServiceCollectionSelreDorUIAkka(context.Configuration);
                SelreDor.Downloader.Configuration.DependencyInjection.ConfigureDownloaderServices(services);
            },
            (system, registry, resolver) =>
            {
                SelreDor.UI.Akka.Configurations.ServiceCollection.RegisterUiAkkaActors(registry, system, resolver);
                SelreDor.Downloader.Configuration.DependencyInjection.ConfigureDownloaderActors(registry, system);
            },
            UiSettings(localRepository));
        return (ui.GetRequiredService<ActorSystem>(), ui);
    }

    private TestProbe SubscribedProbe(string topic) => SubscribedProbe(Sys, topic);

    [Fact]
    public void Choosing_an_operation_mode_installs_it_through_the_Commander_and_its_progress_reaches_the_software_hub()
    {
        var installations = SubscribedProbe(SelreDorInstallCommand.TOPIC);
        var modeDirectory = Directory.CreateTempSubdirectory("operation-mode-").FullName;
        // The command's SHA-256 is checked against these exact bytes, so nothing may write to the
        // file after this.
        var metadata = Path.Combine(modeDirectory, "GARTEVO.json");
        File.WriteAllText(metadata, "{\"Name\":\"GARTEVO\"}");
        var (ui, services) = StartUi(Directory.CreateTempSubdirectory("repository-").FullName);
        var hub = services.GetRequiredService<RecordingSoftwareHubHelper>();

        var mode = new OperationModeItem("GARTEVO", "GARTEVO", "2.1.0", TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(20),
            "GARTEVO.json", metadata, modeDirectory, modeDirectory, string.Empty, ["Gartevo"], [], string.Empty, 1);
        // The SDK's install manager takes one install at a time, so the one install must not be sent while the two
        // nodes are still associating: first a status the Commander pushes reaches the UI (as in the service-bus
        // tests), then the UI reaches the Commander's peer-to-peer manager as its SDK addresses it.
        var pushed = CreateTestProbe(ui);
        DistributedPubSub.Get(ui).Mediator.Tell(new Subscribe(Ixdalin.SelreDor.SDK.Features.Software.Messages.Events.InstallationStatusChanged.TOPIC, pushed.Ref), pushed.Ref);
        // The acknowledgement means the UI's mediator has registered the probe, so a status that
        // arrives later is not missed.
        pushed.ExpectMsg<SubscribeAck>(Wait);
        var warmUp = new PackageInstallationStatusChanged(Guid.NewGuid(), "warm-up", "Other", "1.0.0", "Other",
            InstallationOperationStatus.INSTALLING, "installing", "Other", "1.0.0", "Other", 0, TimeSpan.FromMinutes(1));
        // A publish made before the two nodes' pub-sub registries know each other is dropped. So
        // the warm-up is sent again on every poll, and each poll waits a second for it. Its fresh
        // correlation id keeps it apart from the real install's.
        AwaitCondition(() =>
        {
            _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, warmUp));
            return pushed.ReceiveOne(TimeSpan.FromSeconds(1)) is not null;
        }, Wait);
        // This blocks for up to Wait until the peer-to-peer manager at the Commander's fixed
        // address resolves.
        ui.ActorSelection("akka.tcp://SystemManagement@localhost:5373/user/PeerToPeerManager").ResolveOne(Wait).Wait(Wait);
        services.GetRequiredService<IOperationModeService>().InstallOperationMode(InstallOperationModeCommand.Create(mode));
        var command = installations.ExpectMsg<SelreDorInstallCommand>(Wait);

        Assert.Equal(("GARTEVO", "2.1.0"), (command.PackageName, command.PackageVersion));
        Assert.Equal(metadata, command.MetadataURL);
        // The expected hash is the Base64 form of SHA-256 over the file's raw bytes, not a hex
        // string.
        Assert.Equal(Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(File.ReadAllBytes(metadata))), command.MetadataFileSHA256);
        // The binaries are expected in a packages subfolder of the mode directory.
        Assert.Equal(Path.Join(modeDirectory, "packages"), command.BinariesURL);

        // The Commander's installation domain reports progress; the UI's subscriber republishes it and the installer
        // hands it to the software hub.
        var installing = new PackageInstallationStatusChanged(command.CorrelationId, command.InstallationCorrelationId,
            "GARTEVO", "2.1.0", "GARTEVO", InstallationOperationStatus.INSTALLING, "installing", "Gartevo", "2.1.0", "Gartevo",
            50, command.Timeout);
        InstallationStatusChangedEvent? update = null;
        // Progress is republished every half second until an update with the install's correlation
        // id reaches the helper, because the UI's subscriber may still miss the first publishes.
        // Updates from the warm-up are filtered out by that id.
        AwaitCondition(() =>
        {
            _mediator.Tell(new Publish(PackageInstallationStatusChanged.TOPIC, installing));
            Thread.Sleep(500);
            update = hub.Updates.OfType<InstallationStatusChangedEvent>().FirstOrDefault(e => e.InstallationStatusChanged.CorrelationId == command.CorrelationId);
            return update is not null;
        }, Wait);

        // The 50 published above arrives unchanged as Progress, and the INSTALLING status comes
        // with Installing set.
        Assert.Equal(SdkInstallationStatus.INSTALLING, update!.InstallationStatusChanged.Status);
        Assert.True(update.Installing);
        Assert.Equal(50, update.Progress);
        Assert.Equal(command.CorrelationId, update.InstallationStatusChanged.CorrelationId);
    }
}
