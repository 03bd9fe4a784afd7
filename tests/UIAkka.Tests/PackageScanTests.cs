using System.IO.Abstractions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Hosting;
using Akka.DependencyInjection;
using Akka.Hosting;
using Akka.Remote.Hosting;
using Akka.Serialization;
using Akka.TestKit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using SelreDor.UI.About.DependencyInjection;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Akka.Services;
using SelreDor.UI.Components.Configurations;
using SelreDor.UI.SignalR.CloudConnector;
using SelreDor.UI.SignalR.Software;
using ServiceBus.Akka.Actors;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using PackageInstallerAvailableEvent = SelreDor.UI.Akka.Features.Notification.Actors.NotifyActor.PackageInstallerAvailableEvent;
using OperationModeItemAvailableEvent = SelreDor.UI.Akka.Features.Notification.Actors.NotifyActor.OperationModeItemAvailableEvent;
using Tests.Shared;

namespace UIAkka.Tests;

/// <summary>
/// Signed package descriptions on a local drive, found by the UI's scanners as 071's Startup makes them (058, the
/// SDK's peer-to-peer actors, 028's security manager, 023's device details, 072's bus). The Commander's node (this
/// TestKit's system, with 014's service bus) answers the operation mode and the hardware through a probe playing the
/// device side; the signer's certificate is a root of this machine for the test process (test.runsettings).
/// </summary>
public sealed class PackageScanTests : CommanderNodeTestKit
{
    private const string DescriptionFileName = "PackageDescription.json";
    private static new readonly TimeSpan Wait = TimeSpan.FromSeconds(60);

    private readonly PackageDrive _drive = new();

    /// <summary>The device's operation mode, as the Commander answers it (empty: none yet, as in the setup wizard).</summary>
    private string _operationMode = "GARTEVO";

    /// <summary>The DIP's SKU, as the Commander answers it (its first six characters name the model).</summary>
    private string _sku = "DIP-7380-8HD";

    public PackageScanTests()
    {
        // The device side of the Commander: its operation mode and the DIP's hardware (its SKU names the model).
        Answer<MapSystemOperationMode>(MapSystemOperationMode.TOPIC, map => (MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(map.CorrelationId, new SystemOperationModeDetails(_operationMode))));
        Answer<MapSystemHardware>(MapSystemHardware.TOPIC, map => (MappedSystemHardware.TOPIC, new MappedSystemHardware(map.CorrelationId,
            new SystemHardwareDetails("Ixdalin", "SN-1", "DIP 7380", _sku, "dip", "8", "16", "Rack", "DIVAR IP", "CTN-1"))));
    }

    /// <summary>
    /// The settings sections 058's options bind (the values the UI's appsettings gives them).
    /// </summary>
    private static IConfiguration UiSettings() => new ConfigurationBuilder()
        .AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["PackageDescription:Filename"] = DescriptionFileName,
            ["OperationModeDescription:Filename"] = "OpModeDescription.json",
            ["PackageDescription:MaximumRetryAttempts"] = "3",
            ["PackageDescription:BackoffTimeInSeconds"] = "1",
            ["PackageDescription:BackoffTimeIncreaseFactor"] = "2",
            ["Scanner:IgnoredPaths:0"] = "$RECYCLE.BIN",
            ["Scanner:IgnoredPaths:1"] = "System Volume Information",
            ["ArtifactPriority:Order:0"] = "Local",
            ["ArtifactPriority:Order:1"] = "Removable",
            ["ArtifactPriority:Order:2"] = "NetworkMapping",
            ["ArtifactPriority:Order:3"] = "Internet",
            ["Security:Certificate:SubjectName"] = PackageDrive.SignerSubject,
            ["Installer:LocalRepositoryPath"] = Directory.CreateTempSubdirectory("repository-").FullName,
            ["Installer:DefaultTimeout"] = "00:10:00",
            ["Reboot:ShutdownFileName"] = "shutdown.exe",
            ["Reboot:ShutdownParameter"] = "/r /t 0",
            ["ReleaseNotes:FilenamePrefix"] = "ReleaseNotes",
        })
        .Build();

    /// <summary>
    /// Starts the UI's node and does what its first page does: the layout's device dialog starts the device details
    /// and the start page asks the Commander for the operation mode, which starts the drive and package scanners.
    /// </summary>
    private (ActorSystem System, IServiceProvider Services) StartUi(Action<ActorSystem>? beforeFirstPage = null)
    {
        var ui = StartUi((context, services) =>
            {
                services.AddSingleton<RecordingSoftwareHubHelper>();
                services.AddSingleton<SoftwareHubHelper>(provider => provider.GetRequiredService<RecordingSoftwareHubHelper>());
                services.AddSingleton<ICloudConnectorHubHelper, CloudConnectorHubHelper>();
                services.AddSignalR();
                services.AddSelreDorUIComponents(context.Configuration);
                services.ConfigureAboutModule(context.Configuration);
                SelreDor.Security.Akka.Windows.Configurations.ServiceCollection.ConfigureServiceCollectionSecurityManagerWindows(services);
                services.ConfigureServiceCollectionSelreDorUIAkka(context.Configuration);
                services.AddTransient<IFileSystem>(_ => _drive);
            },
            (system, registry, resolver) =>
            {
                SelreDor.UI.Akka.Configurations.ServiceCollection.RegisterUiAkkaActors(registry, system, resolver);
                SelreDor.Security.Akka.Windows.Configurations.ActorRegistry.ConfigureActorRegistrySecurityWindows(registry, system, resolver);
            },
            UiSettings());
        var system = ui.GetRequiredService<ActorSystem>();
        beforeFirstPage?.Invoke(system);

        _ = ui.GetRequiredService<IDivarIPDetailsViewModel>();
        _ = ui.GetRequiredService<IOperationModeService>().RequestOperationModeAsync();
        return (system, ui);
    }

    /// <summary>The UI started with a probe on its event stream's errors, where the scanners report what they refuse.</summary>
    private (IServiceProvider Services, TestProbe Errors) StartUiWatchingErrors()
    {
        TestProbe? errors = null;
        var (_, services) = StartUi(ui =>
        {
            errors = CreateTestProbe(ui);
            ui.EventStream.Subscribe(errors.Ref, typeof(global::Akka.Event.Error));
        });
        return (services, errors!);
    }

    [Fact]
    public void A_signed_package_description_on_a_local_drive_becomes_an_available_package_with_its_versions()
    {
        var older = _drive.WritePackage("Gartevo", "gartevo", "2.1.0");
        var newer = _drive.WritePackage("Gartevo", "gartevo", "2.2.0");
        var (_, services) = StartUi();
        var hub = services.GetRequiredService<RecordingSoftwareHubHelper>();

        var available = AwaitAvailable(hub, 2);

        Assert.Equal(new[] { "2.1.0", "2.2.0" }, available.Select(a => a.PackageInstaller.Version).Order());
        var installer = available.Single(a => a.PackageInstaller.Version == "2.1.0").PackageInstaller;
        Assert.Equal(("Gartevo", "gartevo", "gartevo.zip"), (installer.PackageName, installer.ComponentName, installer.MetadataFilePath));
        Assert.Equal(Path.Combine(older, DescriptionFileName), installer.FullPath);
        Assert.Equal(older, installer.Directory);
        Assert.Equal(TimeSpan.FromMinutes(30), installer.Timeout);
        // A local (fixed) drive ranks first in ArtifactPriority:Order.
        Assert.Equal(1, installer.Priority);
        Assert.Equal(newer, available.Single(a => a.PackageInstaller.Version == "2.2.0").PackageInstaller.Directory);

        // The packages page, opened after the scan, asks for the available packages and gets both versions again.
        hub.Updates.Clear();
        services.GetRequiredService<ISoftwareProvider>().CollectAvailablePackages();
        Assert.Equal(new[] { "2.1.0", "2.2.0" }, AwaitAvailable(hub, 2).Select(a => a.PackageInstaller.Version).Order());
    }

    [Fact]
    public void A_DIP_whose_SKU_is_shorter_than_six_characters_still_gets_its_available_packages()
    {
        _sku = "DIP73";
        _drive.WritePackage("Gartevo", "gartevo", "2.1.0");
        var (_, services) = StartUi();

        var available = AwaitAvailable(services.GetRequiredService<RecordingSoftwareHubHelper>(), 1);

        Assert.Equal("2.1.0", Assert.Single(available).PackageInstaller.Version);
    }

    [Fact]
    public void A_package_whose_signature_or_metadata_hash_does_not_hold_is_refused()
    {
        _drive.WritePackage("Gartevo", "gartevo", "2.1.0");
        var badSignature = _drive.WritePackage("Gartevo", "gartevo", "2.3.0", description => description["PackageVersion"] = "2.3.1");
        var badHash = _drive.WritePackage("Gartevo", "gartevo", "2.4.0");
        File.AppendAllText(Path.Combine(badHash, "gartevo.zip"), "changed after hashing");
        var (services, errors) = StartUiWatchingErrors();
        var hub = services.GetRequiredService<RecordingSoftwareHubHelper>();

        var refused = new List<string>();
        while (refused.Count < 2)
        {
            var error = errors.FishForMessage<global::Akka.Event.Error>(e => $"{e.Message}".Contains("Package Description Invalid"), Wait);
            refused.Add($"{error.Message}");
        }

        Assert.Contains(refused, message => message.Contains(badSignature) && message.Contains("Signature validation failed"));
        Assert.Contains(refused, message => message.Contains(badHash) && message.Contains("Hash validation failed"));
        Assert.Equal("2.1.0", Assert.Single(AwaitAvailable(hub, 1)).PackageInstaller.Version);
        hub.Updates.Clear();
        services.GetRequiredService<ISoftwareProvider>().CollectAvailablePackages();
        Assert.Equal("2.1.0", Assert.Single(AwaitAvailable(hub, 1)).PackageInstaller.Version);
    }

    [Fact]
    public void Signed_operation_modes_on_a_local_drive_are_offered_and_one_whose_metadata_changed_after_signing_is_refused()
    {
        // A device without an operation mode scans for them.
        _operationMode = string.Empty;
        _drive.WriteOperationMode("GARTEVO", "2.1.0", "Gartevo");
        _drive.WriteOperationMode("VRM", "3.0.0", "Vrm");
        var changed = _drive.WriteOperationMode("GARTEVO", "2.2.0", "Gartevo");
        File.AppendAllText(Path.Combine(changed, "GARTEVO.json"), "changed after hashing");
        var (services, errors) = StartUiWatchingErrors();
        var hub = services.GetRequiredService<RecordingSoftwareHubHelper>();

        var refused = errors.FishForMessage<global::Akka.Event.Error>(e => $"{e.Message}".Contains("Operation Mode Invalid"), Wait);
        Assert.Contains(changed, $"{refused.Message}");
        Assert.Contains("Hash validation failed", $"{refused.Message}");
        AwaitCondition(() => hub.Updates.OfType<OperationModeItemAvailableEvent>().Count() >= 2, Wait);
        Assert.Equal(new[] { "GARTEVO 2.1.0", "VRM 3.0.0" }, hub.Updates.OfType<OperationModeItemAvailableEvent>()
            .Select(x => $"{x.OperationModeItem.Name} {x.OperationModeItem.Version}").Order());
    }

    /// <summary>
    /// The available packages the software hub was handed, once there are at least <paramref name="count"/>.
    /// </summary>
    private List<PackageInstallerAvailableEvent> AwaitAvailable(RecordingSoftwareHubHelper hub, int count)
    {
        AwaitCondition(() => hub.Updates.OfType<PackageInstallerAvailableEvent>().Count() >= count, Wait);
        return hub.Updates.OfType<PackageInstallerAvailableEvent>().ToList();
    }
}
