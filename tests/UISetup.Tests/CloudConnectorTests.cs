using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using CloudConnector.Stub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RemotePortal.Stub;
using SelreDor.UI.Resources;
using Tests.Shared;

namespace UISetup.Tests;

/// <summary>
/// The cloud connector page (071's Pages/CloudConnector) against the cloud connector and remote portal stand-ins: the
/// registration status through 013/065 and the connector, the user's companies through 062/022 and the portal, the
/// registration (the connector calls the UI back on its endpoints) and the disconnection.
/// </summary>
public sealed class CloudConnectorTests : UiTestKit
{
    private const string PortalHost = "remoteportal.test";
    private const string User = "installer@example.com";
    private const string Password = "installer-secret";

    private readonly string _connectorUrl = $"http://127.0.0.1:{FreePort()}/";
    private readonly int _portalPort = FreePort();
    private readonly X509Certificate2 _portalCertificate = RemotePortalServer.CreateCertificate(PortalHost);
    private readonly WebApplication _connector;
    private readonly WebApplication _portal;

    public CloudConnectorTests()
    {
        _connector = CloudConnectorServer.Build([$"--Urls={_connectorUrl}", $"--RemotePortalUrl=https://{PortalHost}/"]);
        _connector.StartAsync().Wait(Wait);
        // The portal's own users (stubs/RemotePortal/appsettings.json; this output folder holds the UI's settings file).
        var portalSettings = new ConfigurationBuilder().AddJsonFile(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../../stubs/RemotePortal/appsettings.json"))).Build();
        _portal = RemotePortalServer.Build([$"--Urls=https://127.0.0.1:{_portalPort}",
            .. portalSettings.AsEnumerable().Where(x => x.Key.StartsWith("Users:") && x.Value is not null).Select(x => $"--{x.Key}={x.Value}")],
            _portalCertificate);
        _portal.StartAsync().Wait(Wait);
    }

    protected override Dictionary<string, string?> Settings()
    {
        var settings = base.Settings();
        settings["CloudConnectorHttp:Url"] = _connectorUrl;
        settings["CloudConnectorHttp:CertificateCallbackUrl"] = $"{UiSite.Url}/api/certificate/create/status/1";
        settings["CloudConnectorHttp:ProvisioningCallbackUrl"] = $"{UiSite.Url}/api/provisioning/status";
        settings["RemotePortalHttp:CloudConnectorUrl"] = _connectorUrl;
        return settings;
    }

    [Fact]
    public void The_page_lists_the_users_companies_registers_the_device_with_one_and_disconnects_it()
    {
        OperationMode = "GARTEVO";
        var site = StartSite(PortalOnThisMachine);
        var page = site.Pages.Render<SelreDor.UI.Pages.CloudConnector.Index>();

        // Not registered: the sign-in form.
        page.WaitForAssertion(() => Assert.Equal(RemotePortalResource.TITLE_NOT_CONNECTED, page.Find("h1").TextContent.Trim()), Wait);
        page.WaitForElement("#connectButton", Wait);
        page.Find("#userId").Input(User);
        page.Find("#password").Input(Password);
        page.Find("#connectButton").Click();

        // The user's companies, from the portal: only one where the user is an administrator can be chosen.
        page.WaitForAssertion(() => Assert.Equal(new[] { "c-1001", "c-1002" },
            page.FindAll("#user-companies-table tbody tr td:nth-child(2)").Select(x => x.TextContent.Trim())), Wait);
        Assert.Equal(new[] { false, true }, page.FindAll("#user-companies-table tbody tr input").Select(x => x.HasAttribute("disabled")));
        page.Find("#checkboxc-1001").Change(true);
        page.Find("#companiesListModal #btnYES").Click();

        // Registered with the connector, which calls the UI back: the device's remote id.
        page.WaitForAssertion(() => Assert.Equal(RemotePortalResource.TITLE_CONNECTED, page.Find("h1").TextContent.Trim()), Wait);
        using var client = new HttpClient();
        var remoteId = System.Text.Json.Nodes.JsonNode.Parse(client.GetStringAsync(_connectorUrl + "provisioning").Result)!["remoteId"]!.GetValue<string>();
        page.WaitForAssertion(() => Assert.Contains(remoteId, page.Find("#remoteIdLabel").TextContent), Wait);

        // Disconnected: the connector keeps no certificate and calls the UI back, and the page offers the sign-in again.
        page.Find("#loadingButton").Click();
        AwaitCondition(() => client.GetAsync(_connectorUrl + "certificate").Result.StatusCode == HttpStatusCode.NotFound, Wait);
        page.WaitForAssertion(() => Assert.NotNull(page.Find("#connectButton")), Wait);
    }

    /// <summary>
    /// The portal's https URL (a dotted host without a port, as 003's validator wants) reaches the portal stand-in on
    /// this machine, whose self-signed certificate is trusted here.
    /// </summary>
    private void PortalOnThisMachine(IServiceCollection services) =>
        services.AddHttpClient(string.Empty).ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
        {
            ConnectCallback = async (context, token) =>
            {
                EndPoint endPoint = context.DnsEndPoint.Host == PortalHost ? new IPEndPoint(IPAddress.Loopback, _portalPort) : context.DnsEndPoint;
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                await socket.ConnectAsync(endPoint, token);
                return new NetworkStream(socket, ownsSocket: true);
            },
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, errors) =>
                    errors == SslPolicyErrors.None || certificate?.GetCertHashString() == _portalCertificate.GetCertHashString()
            }
        });

    protected override void AfterAll()
    {
        base.AfterAll();
        _portal.StopAsync().Wait(Wait);
        _connector.StopAsync().Wait(Wait);
    }
}
