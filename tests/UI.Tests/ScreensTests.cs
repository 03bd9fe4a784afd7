using System.IO.Abstractions;
using System.Net;
using Akka.Actor;
using Akka.Cluster;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.Pages.Index.Services;
using Security.Tests;
using ServiceBus.Akka.Features.PeerToPeer.DTO;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Commands;
using ServiceBus.Akka.Features.PeerToPeer.Messages.Events;
using Tests.Shared;

// The tests share the process-wide Windows host (WINDOWS_HOST) and the product's fixed ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UI.Tests;

/// <summary>
/// The screens' jobs against the Commander: the Commander's node is this TestKit's system (with probes on its pub/sub
/// answering as the Commander's domain does), the web UI is started in this process by its own Program (Startup's
/// registrations, appsettings.json, Kestrel on 127.0.0.1:5379), and each screen is rendered by bUnit over the UI's
/// services, its SignalR hub connections reaching the started host.
/// </summary>
public sealed class ScreensTests : CommanderNodeTestKit
{
    private const string Url = UiSite.Url + "/";
    // 057's FilePersistenceService's fixed Windows path, which names a file in the working directory here.
    private const string NetworkFoldersFile = @"C:\ProgramData\Ixdalin\SelreDorService\NetworkFolders.json";

    private UiSite? _site;

    public ScreensTests()
    {
        File.Delete(NetworkFoldersFile);
    }

    /// <summary>
    /// The UI as `dotnet run` starts it from its folder, once its node has reached the Commander's peer-to-peer
    /// manager; <paramref name="replace"/> stands in for services that cannot run here.
    /// </summary>
    private IServiceProvider StartWebUi(Action<IServiceCollection>? replace = null)
    {
        _site = new UiSite(replace: replace, args: ["--Serilog:MinimumLevel", "Warning"]);
        var system = _site.Services.GetRequiredService<ActorSystem>();
        AwaitCondition(() => Cluster.Get(system).SelfMember.Status == MemberStatus.Up, Wait);
        system.ActorSelection("akka.tcp://SystemManagement@localhost:5373/user/PeerToPeerManager").ResolveOne(Wait).Wait(Wait);
        return _site.Services;
    }

    private NavigationManager Navigation => _site!.Navigation;

    private void OperationModeIs(string mode) =>
        Answer<MapSystemOperationMode>(MapSystemOperationMode.TOPIC,
            request => (MappedSystemOperationMode.TOPIC, new MappedSystemOperationMode(request.CorrelationId, new SystemOperationModeDetails(mode))));

    [Fact]
    public void Start_page_shows_the_licence_until_it_is_accepted()
    {
        OperationModeIs("GARTEVO");
        StartWebUi();

        var start = _site!.Pages.Render<SelreDor.UI.Pages.Index.Components.Container>();

        start.WaitForElement("#eula-modal #eula-checkbox", Wait);
        Assert.Equal(Url, Navigation.Uri);
    }

    [Theory]
    [InlineData("", "SystemSetup")]
    [InlineData("GARTEVO", "DipDetails")]
    public async Task Start_page_with_the_licence_accepted_routes_by_the_Commanders_operation_mode(string mode, string page)
    {
        OperationModeIs(mode);
        var ui = StartWebUi();
        await ui.GetRequiredService<IEulaAcceptanceService>().AcceptEulaAsync(DateTimeOffset.UtcNow);

        _site!.Pages.Render<SelreDor.UI.Pages.Index.Components.Container>();

        AwaitCondition(() => Navigation.Uri == Url + page, Wait);
    }

    [Fact]
    public void Accepting_the_licence_persists_it_and_opens_the_setup()
    {
        var ui = StartWebUi();
        var eula = _site!.Pages.Render<SelreDor.UI.Pages.Index.Components.EulaModal>();

        eula.Find("#eula-checkbox").Change(true);
        eula.Find("#btnYES").Click();

        Assert.True(ui.GetRequiredService<IEulaAcceptanceService>().IsEulaAccepted());
        Assert.Equal(Url + "SystemSetup", Navigation.Uri);
    }

    [Fact]
    public void Accepting_without_ticking_the_box_warns_and_stores_nothing()
    {
        var ui = StartWebUi();
        var eula = _site!.Pages.Render<SelreDor.UI.Pages.Index.Components.EulaModal>();

        eula.Find("#btnYES").Click();

        eula.WaitForElement("#eula-alert");
        Assert.False(ui.GetRequiredService<IEulaAcceptanceService>().IsEulaAccepted());
        Assert.Equal(Url, Navigation.Uri);
    }

    [Fact]
    public void About_shows_the_details_the_Commander_maps_for_this_machine()
    {
        Answer<MapSystemHardware>(MapSystemHardware.TOPIC, request => (MappedSystemHardware.TOPIC,
            new MappedSystemHardware(request.CorrelationId, new SystemHardwareDetails("Ixdalin", "ABC123400000000001",
                "DIVAR IP all-in-one 7000", "DIP-7000-8HD", "dip-host", "CPU", "16 GB", "2U", "DIVAR IP all-in-one", "DIP-1234"))));
        Answer<MapOperatingSystem>(MapOperatingSystem.TOPIC, request => (MappedOperatingSystem.TOPIC,
            new MappedOperatingSystem(request.CorrelationId, Ixdalin.Foundation.Result.Ok<OperatingSystemDetails, Exception>(
                new OperatingSystemDetails("Debian GNU/Linux 12 (bookworm)", "6.1", "12", "4", new DateTime(2026, 11, 16))))));
        StartWebUi();

        var about = _site!.Pages.Render<SelreDor.UI.About.Container>(p => p.Add(x => x.OperationMode, "GARTEVO"));

        about.WaitForAssertion(() =>
        {
            var text = about.Find("#about").TextContent;
            Assert.Contains("dip-host", text);
            Assert.Contains("ABC123400000000001", text);
            Assert.Contains("DIP-1234", text);
            Assert.Contains("GARTEVO", text);
            Assert.Contains("Debian GNU/Linux 12 (bookworm)", text);
            Assert.Contains("12.4", text);
        }, Wait);
    }

    [Fact]
    public void About_asks_again_when_the_Commander_fails_to_map_the_hardware()
    {
        var requests = 0;
        Answer<MapSystemHardware>(MapSystemHardware.TOPIC, request => (MappedSystemHardware.TOPIC, Interlocked.Increment(ref requests) == 1
            ? new MappedSystemHardware(request.CorrelationId, new Exception("WMI is busy"))
            : new MappedSystemHardware(request.CorrelationId, new SystemHardwareDetails("Ixdalin", "ABC123400000000001",
                "DIVAR IP all-in-one 7000", "DIP-7000-8HD", "dip-host", "CPU", "16 GB", "2U", "DIVAR IP all-in-one", "DIP-1234"))));
        StartWebUi();

        var about = _site!.Pages.Render<SelreDor.UI.About.Container>(p => p.Add(x => x.OperationMode, "GARTEVO"));

        // Only a second request is answered with the details.
        about.WaitForAssertion(() => Assert.Contains("ABC123400000000001", about.Find("#about-divar-ip").TextContent), Wait);
    }

    [Fact]
    public async Task Culture_in_the_query_becomes_the_apps_culture_for_the_circuits_requests()
    {
        StartWebUi();
        using var client = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = new Uri(Url) };

        using var chosen = await client.GetAsync("?culture=de");
        var cookie = chosen.Headers.GetValues("Set-Cookie").Single(x => x.StartsWith(".AspNetCore.Culture=")).Split(';')[0];
        // The circuit's own requests carry no query, only the cookie that the page set: they run in German too.
        using var next = new HttpRequestMessage(HttpMethod.Get, "");
        next.Headers.Add("Cookie", cookie);
        using var circuit = await client.SendAsync(next);

        Assert.Contains("<html lang=\"de\">", await chosen.Content.ReadAsStringAsync());
        Assert.Contains("<html lang=\"de\">", await circuit.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Network_drives_lists_a_stored_drive_and_deletes_it_with_its_secret()
    {
        // 028's vault keeps secrets through two Windows-only services (DPAPI-locked registry stores, CAPI key
        // containers): the security tests' doubles stand in for those two.
        var ui = StartWebUi(services =>
        {
            services.AddSingleton<ICredentialManager>(new Credentials());
            services.AddSingleton<IRSACryptoServiceProvider>(new KeyContainers());
        });
        var id = Guid.NewGuid();
        // A folder as the configurator stores it, its drive letter cleared as the unmap at start leaves it.
        await ui.GetRequiredService<IPersistenceService>().SaveNetworkDrivesAsync([new NetworkDriveDto(id, @"\\server\share", "operator", "")]);
        var vault = ui.GetRequiredService<Akka.Hosting.IRequiredActor<SelreDor.Security.Akka.Actors.Contracts.ISecurityManager>>().ActorRef;
        Assert.True((await vault.Ask<SelreDor.Security.Akka.Features.Vault.Actors.SecretStoredEvent>(
            new SelreDor.Security.Akka.Features.Vault.Actors.StoreSecretCommand(id.ToString(), "operator", "secret"), Wait)).Success);

        var drives = _site!.Pages.Render<SelreDor.UI.NetworkFolders.Container>();

        drives.WaitForAssertion(() => Assert.Contains(@"\\server\share", drives.Find("table").TextContent), Wait);
        // The list re-renders as drive states arrive: find and click in one dispatch, so the handler found is current.
        await drives.InvokeAsync(() => drives.Find("#deleteButton-").Click());
        drives.WaitForElement("#btnYES");
        await drives.InvokeAsync(() => drives.Find("#btnYES").Click());

        drives.WaitForAssertion(() => Assert.DoesNotContain(@"\\server\share", drives.Markup), Wait);
        Assert.Empty(await ui.GetRequiredService<IPersistenceService>().GetNetworkDrivesAsync());
    }

    [Fact]
    public async Task Network_drives_adds_a_folder()
    {
        OperationModeIs("GARTEVO");
        var ui = StartWebUi(services =>
        {
            services.AddSingleton<ICredentialManager>(new Credentials());
            services.AddSingleton<IRSACryptoServiceProvider>(new KeyContainers());
        });
        // The start page asks for the operation mode, which the configurator awaits.
        await ui.GetRequiredService<SelreDor.UI.Akka.Features.OperationMode.Services.IOperationModeService>().RequestOperationModeAsync();
        var host = Environment.GetEnvironmentVariable("WINDOWS_HOST")!;

        var drives = _site!.Pages.Render<SelreDor.UI.NetworkFolders.Container>();
        drives.WaitForElement("#connectButton", Wait).Click();
        drives.WaitForElement("#path").Input(@"\\localhost\share");
        drives.Find("#username").Input("operator");
        drives.Find("#password").Input("secret");
        drives.Find("#remember-network-credentials").Change(true);
        // The first accept connects to check the share, the second maps it.
        drives.Find("#btnYES").Click();
        drives.WaitForAssertion(() =>
        {
            var save = drives.Find("#btnYES");
            Assert.Equal(SelreDor.UI.Resources.NetworkFoldersResource.MODAL_CONFIGURATION_ACCEPT_BUTTON_SAVE, save.TextContent.Trim());
            Assert.False(save.HasAttribute("disabled"));
        }, Wait);
        // Clicked as from a circuit, on a thread that is no actor's: a Tell from the test body would carry the test actor
        // as its sender, and the configurator answers a sender instead of the page's bus.
        await Task.Run(() =>
        {
            Akka.Actor.Internal.InternalCurrentActorCellKeeper.Current = null;
            drives.Find("#btnYES").Click();
        });

        drives.WaitForAssertion(() => Assert.Contains(@"\\localhost\share", drives.Find("table").TextContent), Wait);
        var stored = Assert.Single(await ui.GetRequiredService<IPersistenceService>().GetNetworkDrivesAsync());
        Assert.Equal((@"\\localhost\share", "operator"), (stored.Path, stored.Username));
        Assert.StartsWith(@"\\localhost\share" + "\n", File.ReadAllText(Path.Combine(host, "drives", stored.DriveLetter)));
        var vault = ui.GetRequiredService<Akka.Hosting.IRequiredActor<SelreDor.Security.Akka.Actors.Contracts.ISecurityManager>>().ActorRef;
        var secret = await vault.Ask<SelreDor.Security.Akka.Features.Vault.Actors.SecretRetrievedEvent>(
            new SelreDor.Security.Akka.Features.Vault.Actors.RetreiveSecretCommand(stored.Id.ToString()), Wait);
        Assert.Equal("secret", secret.Secret);
    }

    protected override void AfterAll()
    {
        _site?.Dispose();
        File.Delete(NetworkFoldersFile);
        base.AfterAll();
    }
}
