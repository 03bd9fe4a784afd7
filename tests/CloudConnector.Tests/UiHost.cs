using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Hosting;
using Akka.Hosting;
using Akka.Remote.Hosting;
using CloudConnector.Stub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RemotePortal.Stub;
using SelreDor.UI;
using SelreDor.UI.Akka.CloudConnector.Configurations;

namespace CloudConnector.Tests;

/// <summary>
/// The UI's cloud connector and remote portal side as 071's Startup registers it (HTTP actors with the
/// event stream, the cloud connector and remote portal registries and services, the callback
/// endpoints), with the cloud connector and remote portal stand-ins on 127.0.0.1.
/// </summary>
public sealed class UiHost : IAsyncLifetime
{
    public const string PortalHost = "remoteportal.test";
    public const string User = "installer@example.com";
    public const string Password = "installer-secret";

    private WebApplication _connector = null!;
    private WebApplication _portal = null!;
    private WebApplication _ui = null!;

    public IServiceProvider Services => _ui.Services;
    public ActorSystem System => _ui.Services.GetRequiredService<ActorSystem>();
    public string ConnectorUrl { get; private set; } = "";

    public async Task InitializeAsync()
    {
        var connectorPort = FreePort();
        var portalPort = FreePort();
        var uiPort = FreePort();
        var akkaPort = FreePort();
        ConnectorUrl = $"http://127.0.0.1:{connectorPort}/";

        _connector = CloudConnectorServer.Build([
            $"--Urls={ConnectorUrl}",
            $"--RemotePortalUrl=https://{PortalHost}/"]);
        await _connector.StartAsync();

        var portalCertificate = RemotePortalServer.CreateCertificate(PortalHost);
        // The portal's users are those of its own appsettings.json (in this output folder).
        _portal = RemotePortalServer.Build([$"--Urls=https://127.0.0.1:{portalPort}"], portalCertificate);
        await _portal.StartAsync();

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{uiPort}");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["CloudConnector:TimeoutProvisioning"] = "00:00:30",
            ["CloudConnectorHttp:Url"] = ConnectorUrl,
            ["CloudConnectorHttp:CertificateCallbackUrl"] = $"http://127.0.0.1:{uiPort}/api/certificate/create/status/1",
            ["CloudConnectorHttp:ProvisioningCallbackUrl"] = $"http://127.0.0.1:{uiPort}/api/provisioning/status",
            ["RemotePortalHttp:CloudConnectorUrl"] = ConnectorUrl,
        });
        var services = builder.Services;
        var configuration = builder.Configuration;

        // As in 071's Startup.ConfigureServices.
        services.AddAkka("SystemManagementUI", (akka, provider) =>
        {
            akka.WithActors((system, registry, resolver) =>
                {
                    Ixdalin.Http.Akka.Configurations.ActorRegistry.ConfigureActorRegistryHttpAkka(registry, system, resolver, true);
                    SelreDor.UI.Akka.CloudConnector.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaCloudConnector(registry, system, resolver);
#if WITH_UI_AKKA
                    SelreDor.UI.Akka.RemotePortal.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaRemotePortal(registry, system, resolver);
#endif
                })
                .WithClustering(new ClusterOptions
                {
                    SeedNodes = [$"akka.tcp://SystemManagementUI@127.0.0.1:{akkaPort}"]
                })
                .WithRemoting(hostname: "127.0.0.1", port: akkaPort);
        });
        Ixdalin.Http.Akka.Configurations.ServiceCollection.ConfigureServiceCollectionHttpAkka(services);
        services.ConfigureServiceCollectionSelreDorUIAkkaCloudConnectorAkka(configuration);
#if WITH_UI_AKKA
        services.ConfigureServiceCollectionSelreDorUIAkkaRemotePortal(configuration);
#endif

        // Test only: the portal's https URL (dotted host, no port, as 003's validator wants) reaches
        // the portal stand-in on 127.0.0.1, whose self-signed certificate is trusted here.
        services.AddHttpClient(string.Empty).ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
        {
            ConnectCallback = async (context, token) =>
            {
                EndPoint endPoint = context.DnsEndPoint.Host == PortalHost
                    ? new IPEndPoint(IPAddress.Loopback, portalPort)
                    : context.DnsEndPoint;
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                try
                {
                    await socket.ConnectAsync(endPoint, token);
                    return new NetworkStream(socket, ownsSocket: true);
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            },
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (_, certificate, _, errors) =>
                    errors == SslPolicyErrors.None ||
                    (certificate is not null && certificate.GetCertHashString() == portalCertificate.GetCertHashString())
            }
        });

        _ui = builder.Build();
        // As in 071's Startup.Configure.
        _ui.UseRouting();
        _ui.UseEndpoints(endpoints => endpoints.MapEndpoints());
        await _ui.StartAsync();

        var cluster = Cluster.Get(System);
        var up = new TaskCompletionSource();
        cluster.RegisterOnMemberUp(() => up.TrySetResult());
        await up.Task.WaitAsync(TimeSpan.FromSeconds(30));
    }

    public async Task DisposeAsync()
    {
        await _ui.StopAsync();
        await _portal.StopAsync();
        await _connector.StopAsync();
        await _ui.DisposeAsync();
        await _portal.DisposeAsync();
        await _connector.DisposeAsync();
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition(nameof(UiHost))]
public sealed class UiHostCollection : ICollectionFixture<UiHost>;
