using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.About.ViewModels;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Pages.Index.Services;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using ServiceBus.Akka.Features.Subscription.DTO;
using ServiceBus.Akka.Features.Subscription.Messages.Commands;
using ServiceBus.Akka.Features.Subscription.Messages.Events;
using Tests.Shared;

namespace UISetup.Tests;

/// <summary>
/// The Commander's node with its device side played by a probe on its pub/sub (the operation mode, the hardware, the
/// operating system and the installed packages it reports), and the web UI started against it over this test's Windows host, with stubs/bin
/// first on PATH.
/// </summary>
public abstract class UiTestKit : CommanderNodeTestKit
{
    private UiSite? _site;

    protected UiTestKit()
    {
        var repository = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        Environment.SetEnvironmentVariable("PATH", $"{Path.Combine(repository, "stubs", "bin")}:{Environment.GetEnvironmentVariable("PATH")}");
        // The machine's own zone is one that the system lists, as on Windows (Etc/UTC, a container's default, is not).
        Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
        TimeZoneInfo.ClearCachedData();
    }

    /// <summary>The operation mode the device reports ("" when none is installed).</summary>
    protected string OperationMode { get; set; } = string.Empty;

    /// <summary>The packages the Commander reports as installed (name, version).</summary>
    protected List<(string Name, string Version)> Installed { get; } = new();

    /// <summary>A local drive with the signed packages a test puts there, as the UI's scanners find them.</summary>
    protected PackageDrive Drive { get; } = new();

    /// <summary>The folder of the packages' display infos (PackageDisplayInfo:BaselinePath).</summary>
    protected string Baseline { get; } = Directory.CreateTempSubdirectory("baseline-").FullName;

    /// <summary>
    /// The UI's settings sections (the values its appsettings gives them), with a repository of the test's own.
    /// </summary>
    protected virtual Dictionary<string, string?> Settings() => new()
    {
        ["Installer:LocalRepositoryPath"] = Directory.CreateTempSubdirectory("repository-").FullName,
        ["Installer:DefaultTimeout"] = "00:10:00",
        ["Reboot:ShutdownFileName"] = "shutdown.exe",
        ["Reboot:ShutdownParameter"] = "/r /t 0",
        ["ReleaseNotes:FilenamePrefix"] = "ReleaseNotes",
        ["AutoUpdate:Path"] = "AutoUpdate",
        ["PackageDescription:Filename"] = "PackageDescription.json",
        ["PackageDescription:MaximumRetryAttempts"] = "3",
        ["PackageDescription:BackoffTimeInSeconds"] = "1",
        ["PackageDescription:BackoffTimeIncreaseFactor"] = "2",
        ["OperationModeDescription:Filename"] = "OpModeDescription.json",
        ["OperationModeDescription:MaximumRetryAttempts"] = "3",
        ["OperationModeDescription:BackoffTimeInSeconds"] = "1",
        ["OperationModeDescription:BackoffTimeIncreaseFactor"] = "2",
        ["PackageDisplayInfo:Filename"] = "PackageDisplayInfo.json",
        ["Scanner:IgnoredPaths:0"] = "$RECYCLE.BIN",
        ["ArtifactPriority:Order:0"] = "Local",
        ["ArtifactPriority:Order:1"] = "Removable",
        ["ArtifactPriority:Order:2"] = "NetworkMapping",
        ["ArtifactPriority:Order:3"] = "Internet",
        ["Notification:DurationInMiliseconds"] = "5000",
        ["CloudConnector:TimeoutProvisioning"] = "00:01:00",
        ["CloudConnectorHttp:Url"] = "http://127.0.0.1:5390/",
        ["RemotePortalHttp:CloudConnectorUrl"] = "http://127.0.0.1:5390/",
        ["Security:Certificate:SubjectName"] = PackageDrive.SignerSubject,
        ["PackageDisplayInfo:BaselinePath"] = Baseline,
    };

    /// <summary>
    /// Starts the device side and the web UI, and does what the layout and the start page do before the user is sent
    /// on: the layout's device dialog starts the device details, the EULA is accepted and the Commander is asked for
    /// the operation mode, which the UI keeps.
    /// </summary>
    protected UiSite StartSite(Action<IServiceCollection>? replace = null)
    {
        PlayDevice();
        _site = new UiSite(Settings(), replace);
        _ = _site.Services.GetRequiredService<IDivarIPDetailsViewModel>();
        _site.Services.GetRequiredService<IEulaAcceptanceService>().AcceptEulaAsync(DateTimeOffset.Now).Wait(Wait);
        var operationMode = _site.Services.GetRequiredService<IOperationModeService>();
        AwaitCondition(() =>
        {
            operationMode.RequestOperationModeAsync().Wait(Wait);
            return operationMode.GetOperationMode() != SelreDor.UI.Domain.Enums.OperationModeStatus.UNDEFINED;
        }, Wait);
        return _site;
    }

    private void PlayDevice()
    {
        Answer<MapSystemOperationMode>(MapSystemOperationMode.TOPIC, map => (MappedSystemOperationMode.TOPIC,
            new MappedSystemOperationMode(map.CorrelationId, new SystemOperationModeDetails(OperationMode))));
        Answer<MapSystemHardware>(MapSystemHardware.TOPIC, map => (MappedSystemHardware.TOPIC, new MappedSystemHardware(map.CorrelationId,
            new SystemHardwareDetails("Ixdalin", "SN-1", "DIP 7380", "DIP-7380-8HD", "dip", "8", "16", "Rack", "DIVAR IP", "CTN-1"))));
        Answer<MapOperatingSystem>(MapOperatingSystem.TOPIC, map => (MappedOperatingSystem.TOPIC, new MappedOperatingSystem(map.CorrelationId,
            Ixdalin.Foundation.Result.Ok<OperatingSystemDetails, Exception>(new OperatingSystemDetails("Windows Server IoT 2022", "10.0.20348", "20348", "2", DateTime.Today)))));
        Answer<CollectPackagesInstalled>(CollectPackagesInstalled.TOPIC, collect => (CollectedPackagesInstalled.TOPIC,
            new CollectedPackagesInstalled(collect.CorrelationId, Installed.Select(x => KeyValuePair.Create(x.Name, new PackageSummary(x.Name, x.Version, "Ixdalin"))).ToList())));
    }

    /// <summary>A port of this machine that nothing listens on.</summary>
    protected static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected override void AfterAll()
    {
        _site?.Dispose();
        base.AfterAll();
    }
}
