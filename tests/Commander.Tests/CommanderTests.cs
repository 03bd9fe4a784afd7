using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Hosting;
using Akka.Configuration;
using Akka.Hosting;
using Akka.Remote.Hosting;
using Akka.Serialization;
using Ixdalin.Security.Hash;
using Ixdalin.Security.Signature.Services;
using Ixdalin.SelreDor.SDK.Configurations;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Commands;
using Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json.Linq;

namespace Commander.Tests;

/// <summary>
/// The Installation Commander started as the README starts it (with the Executor), seen from outside: a cluster node
/// that joins it and a plain MQTT client that plays the cloud on the broker.
/// </summary>
public sealed class CommanderTests : Akka.TestKit.Xunit2.TestKit, IClassFixture<CommanderFixture>
{
    private static readonly TimeSpan Wait = CommanderFixture.Wait;

    private static readonly Config NodeConfig = ConfigurationFactory.ParseString(@"
        akka.actor.provider = cluster
        akka.actor.serializers.hyperion = ""Akka.Serialization.HyperionSerializer, Akka.Serialization.Hyperion""
        akka.actor.serialization-bindings { ""System.Object"" = hyperion }
        akka.remote.dot-netty.tcp { hostname = localhost, port = 0 }
        akka.cluster.seed-nodes = [""akka.tcp://SystemManagement@localhost:5373""]");

    private readonly CommanderFixture _commander;

    public CommanderTests(CommanderFixture commander) : base(NodeConfig, "SystemManagement")
    {
        _commander = commander;
    }

    [Fact]
    public void The_Commander_forms_the_cluster_with_the_Executor_and_every_actor_starts()
    {
        var cluster = Cluster.Get(Sys);
        int[] Up() => cluster.State.Members.Where(m => m.Status == MemberStatus.Up).Select(m => m.Address.Port!.Value).ToArray();
        // The gossip this node receives shows the two services Up, even while a test node that left before it is
        // still being removed and holds this one at Joining.
        AwaitCondition(() => Up().Contains(5373) && Up().Contains(5374), Wait);

        Assert.Contains("executor", cluster.State.Members.Single(m => m.Address.Port == 5374).Roles);
        _commander.WaitFor("Installation.Commander (Info): Actors Created");
        Assert.DoesNotContain("ActorInitializationException", _commander.CommanderOutput);
    }

    [Fact]
    public async Task The_cloud_provisions_the_Commander_over_the_broker_and_receives_its_twin()
    {
        await using var cloud = await Cloud.Provision(_commander.TopicPrefix);

        var features = new Dictionary<string, JObject>();
        while (!features.ContainsKey("/features/SoftwareUpdatable") || !features.ContainsKey("/features/NetworkInterfaces")
               || !features.ContainsKey("/features/TypePlate"))
        {
            var payload = await cloud.NextEvent();
            features[(string)payload["path"]!] = payload;
        }

        // The installed packages (011), this machine's network interfaces and the device's type plate.
        var software = features["/features/SoftwareUpdatable"]["value"]!["properties"]!["status"]!;
        Assert.NotNull(software["installedDependencies"]);
        Assert.NotEmpty(((JObject)software["contextDependencies"]!).Properties());
        var interfaces = (JObject)features["/features/NetworkInterfaces"]["value"]!["properties"]!["status"]!["interfaces"]!;
        Assert.Contains(interfaces.Properties(), p => (string?)p.Value["iPv4"] == "127.0.0.1");
        // The type plate from the device's SMBIOS facts (WINDOWS_HOST_DMI) and 054's mapping table.
        var typePlate = features["/features/TypePlate"]["value"]!["properties"]!["status"]!["typePlate"]!;
        Assert.Equal(CommanderFixture.Serial, (string?)typePlate["serialNumber"]);
        Assert.Equal(("DivarIP", "DIP-1234", "DIP-7000-8HD"), ((string?)typePlate["typePlateType"], (string?)typePlate["details"]!["ctn"], (string?)typePlate["details"]!["systemSKU"]));
    }

    [Fact]
    public async Task An_install_command_from_the_cloud_installs_the_component_through_the_Executor_and_reports_it()
    {
        const string component = "demo-tool", version = "1.4.2";
        using var server = new Repository();
        server.Files[$"/repository/{component}/{component}-{version}.zip"] = Zip(("tool.sh", "#!/bin/sh\necho demo\n"));
        server.Files[$"/repository/metadata/{component}.zip"] = SignedMetadata(component, version);

        // The Commander hands the install's commands to a node with role "executor" once one is up.
        var cluster = Cluster.Get(Sys);
        AwaitCondition(() => cluster.State.Members.Any(m => m.Address.Port == 5374 && m.Status == MemberStatus.Up), Wait);
        await using var cloud = await Cloud.Provision(_commander.TopicPrefix);
        // The device's snapshot comes once it has subscribed to its commands.
        while ((string?)(await cloud.NextEvent())["path"] != "/features/SoftwareUpdatable") { }
        // The cloud's command as its twin sends it (tests/Ditto.Tests), on the command topic the Commander subscribed.
        var command = new JObject
        {
            ["topic"] = cloud.DeviceId.Replace(':', '/') + "/things/live/messages/install",
            ["headers"] = new JObject { ["content-type"] = "application/json" },
            ["path"] = "/features/SoftwareUpdatable/inbox/messages/install",
            ["value"] = new JObject
            {
                ["correlationId"] = "install-" + Guid.NewGuid().ToString("N")[..8],
                ["timeout"] = "00:05:00",
                ["softwareModules"] = new JArray(new JObject
                {
                    ["softwareModule"] = new JObject { ["name"] = component, ["version"] = version },
                    ["artifacts"] = new JArray(new JObject
                    {
                        ["filename"] = $"{component}.zip",
                        ["download"] = new JObject { ["HTTPS"] = new JObject { ["url"] = $"{server.Url}repository/metadata/{component}.zip" } },
                    }),
                }),
            },
        };
        await cloud.Command("install", command);

        var statuses = new List<string>();
        while (true)
        {
            var payload = await cloud.NextEvent();
            if ((string?)payload["path"] != "/features/SoftwareUpdatable/properties/status/lastOperation") continue;
            var status = (string)payload["value"]!["status"]!;
            // Rejected while the Commander still checks for an unfinished installation after its start: sent again.
            if (status == "FINISHED_REJECTED" && statuses.Count == 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                await cloud.Command("install", command);
                continue;
            }
            statuses.Add(status);
            if (status is "FINISHED_SUCCESS" || status.Contains("ERROR") || status.Contains("FAIL")) break;
        }

        Assert.Equal(new[] { "STARTED", "DOWNLOADING", "INSTALLING", "FINISHED_SUCCESS" }, statuses);
        Assert.True(File.Exists(Path.Combine(_commander.Scoop, "apps", component, version, "tool.sh")));
        Assert.Contains($"scoop install '{component}'", _commander.ExecutorOutput);
    }

    [Fact]
    public async Task The_UI_SDKs_OperatingSystemMapper_gets_this_machines_operating_system_from_the_Commander()
    {
        using var ui = await StartUi();
        try
        {
            var mapper = ui.Services.GetRequiredService<IActorRegistry>().Get<OperatingSystemMapper>();
            var mapped = await mapper.Ask<DeviceOperatingSystemMapped>(new MapDeviceOperatingSystem(Guid.NewGuid(), Wait), Wait);

            // The WMI stand-in's Win32_OperatingSystem: the name from os-release, the version the kernel release.
            Assert.True(mapped.Outcome.IsOk, mapped.Outcome.IsError ? mapped.Outcome.Error.ToString() : null);
            string prettyName = File.ReadLines("/etc/os-release").Single(l => l.StartsWith("PRETTY_NAME=")).Split('=', 2)[1].Trim('"');
            Assert.Equal(prettyName, mapped.Outcome.Ok.Name);
            Assert.Equal(File.ReadAllText("/proc/sys/kernel/osrelease").Trim(), mapped.Outcome.Ok.Version);
        }
        finally
        {
            await ui.StopAsync();
        }
    }

    [Fact]
    public async Task An_install_from_the_UI_SDK_installs_a_package_from_a_local_drive_through_the_Executor_and_reports_it()
    {
        const string component = "drive-tool", version = "2.0.1";
        // A package folder as the UI finds it on a drive, laid out as the cloud's repository: the metadata file in
        // metadata/, and the package under the manifest url's last two segments, which the Commander takes under the
        // folder above the metadata's.
        var folder = Directory.CreateTempSubdirectory("drive-").FullName;
        foreach (var name in new[] { component, "metadata" }) Directory.CreateDirectory(Path.Combine(folder, name));
        File.WriteAllBytes(Path.Combine(folder, component, $"{component}-{version}.zip"), Zip(("tool.sh", "#!/bin/sh\necho drive\n")));
        var metadata = Path.Combine(folder, "metadata", $"{component}.zip");
        File.WriteAllBytes(metadata, SignedMetadata(component, version, ("PackageDisplayInfo.json", $"{{\"PackageName\":\"Drive Tool\",\"ComponentName\":\"{component}\"}}")));
        AwaitCondition(() => Cluster.Get(Sys).State.Members.Any(m => m.Address.Port == 5374 && m.Status == MemberStatus.Up), Wait);
        using var ui = await StartUi();
        try
        {
            // What 058's InstallerActor hands the SDK's install manager for a package on a drive.
            var requester = CreateTestProbe(ui.Services.GetRequiredService<ActorSystem>());
            var statuses = new List<string>();
            while (true)
            {
                var correlationId = Guid.NewGuid();
                ui.Services.GetRequiredService<IActorRegistry>().Get<InstallPackageManager>().Tell(new InstallPackage(correlationId,
                    TimeSpan.FromMinutes(5), $"{component}-{correlationId}", new PackageElement(component, version), metadata,
                    Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(File.ReadAllBytes(metadata)))), requester.Ref);
                InstallationStatusChanged changed;
                do
                {
                    changed = requester.ExpectMsg<InstallationStatusChanged>(Wait);
                    Assert.Equal(correlationId, changed.CorrelationId);
                    statuses.Add(changed.Status.ToString());
                } while (!changed.Status.ToString().StartsWith("FINISH"));
                // Rejected while the Commander still checks for an unfinished installation after its start: sent again.
                if (statuses is not ["FINISH_ERROR"]) break;
                statuses.Clear();
                await Task.Delay(TimeSpan.FromSeconds(2));
            }

            Assert.Equal(new[] { "START", "INSTALLING", "INSTALLING", "FINISH_SUCCESS" }, statuses);
            Assert.True(File.Exists(Path.Combine(_commander.Scoop, "apps", component, version, "tool.sh")));
            Assert.Contains($"scoop install '{component}'", _commander.ExecutorOutput);
            // The display info names the package in the UI's installed list: 071's settings, with the folder that the
            // README's start gives the UI, find it.
            var settings = new ConfigurationBuilder().AddJsonFile(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
                    "../../../../../071_SelreDorUI/appsettings.json")))
                .AddCommandLine(new[] { $"--PackageDisplayInfo:BaselinePath={_commander.Packages}" }).Build().GetSection("PackageDisplayInfo");
            var displayInfo = Assert.Single(Directory.EnumerateFiles(settings["BaselinePath"]!, settings["Filename"]!, SearchOption.AllDirectories));
            Assert.Contains("Drive Tool", File.ReadAllText(displayInfo));
        }
        finally
        {
            await ui.StopAsync();
        }
    }

    /// <summary>
    /// The UI's node as 071's Startup makes it, in a cluster of its own; the SDK reaches the Commander at :5373.
    /// </summary>
    private static async Task<IHost> StartUi()
    {
        var ui = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                services.AddAkka("SystemManagementUI", (builder, provider) =>
                {
                    builder.WithCustomSerializer("hyperion", new[] { typeof(object) }, system => new HyperionSerializer(system))
                        .WithActors((system, registry, resolver) =>
                            Ixdalin.SelreDor.SDK.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorSDKPeerToPeer(registry, system, resolver))
                        .WithClustering(new ClusterOptions { SeedNodes = new[] { "akka.tcp://SystemManagementUI@localhost:5377" } })
                        .WithRemoting(hostname: "localhost", port: 5377);
                });
                services.ConfigureServiceCollectionSelreDorSDK(context.Configuration);
            })
            .Build();
        await ui.StartAsync();
        return ui;
    }

    /// <summary>
    /// A component's metadata zip: its manifest, signed with the certificate the Commander trusts, naming the package
    /// by a url whose last two segments the Commander takes under the metadata's own address.
    /// The files <paramref name="beside"/> it (its display info) are not signed.
    /// </summary>
    private byte[] SignedMetadata(string component, string version, params (string Name, string Content)[] beside)
    {
        var manifest = new JObject
        {
            ["version"] = version,
            ["url"] = $"https://packages.example/{component}/{component}-{version}.zip",
            ["bin"] = new JArray("tool.sh"),
        };
        var signed = new JObject { ["Signature"] = SignatureService.CreateSHA256HashService()
            .GetRSASignatureAsString(manifest.ToString(), HashEncode.BASE64, _commander.SigningCertificate) };
        signed.Merge(manifest);
        return Zip(beside.Prepend(($"{component}.json", signed.ToString())).ToArray());
    }

    private static byte[] Zip(params (string Name, string Content)[] entries)
    {
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (var (name, content) in entries)
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    writer.Write(content);
        return zip.ToArray();
    }

    /// <summary>
    /// The cloud on the broker: provisions the Commander as a device of its own and reads what it reports on the
    /// device's event topic; disposing disconnects the device again.
    /// </summary>
    private sealed class Cloud : IAsyncDisposable
    {
        private const string TenantId = "tenant-3";
        public readonly string DeviceId = "org.example:device-" + Guid.NewGuid().ToString("N")[..8];
        private readonly BlockingCollection<MqttApplicationMessage> _requests = new(), _events = new();
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly string _prefix;

        private Cloud(string prefix)
        {
            _prefix = prefix;
            _client.ApplicationMessageReceivedAsync += e =>
            {
                (e.ApplicationMessage.Topic.EndsWith("request") ? _requests : _events).Add(e.ApplicationMessage);
                return Task.CompletedTask;
            };
        }

        public static async Task<Cloud> Provision(string prefix)
        {
            var cloud = new Cloud(prefix);
            await cloud._client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883)
                .WithClientId("commander-cloud-" + Guid.NewGuid().ToString("N"))
                .WithCredentials("mqtt-tests", "mqtt-tests-password").Build());
            await cloud._client.SubscribeAsync(prefix + "edge/provisioning/request", MqttQualityOfServiceLevel.AtLeastOnce);
            await cloud._client.SubscribeAsync($"{prefix}event/{TenantId}/{cloud.DeviceId}", MqttQualityOfServiceLevel.AtLeastOnce);

            // Retained, so it reaches the Commander whenever its subscription to the connection topic arrives.
            await cloud._client.PublishStringAsync(prefix + "edge/connection", "{\"connected\":true}", MqttQualityOfServiceLevel.AtLeastOnce, retain: true);
            var request = await Take(cloud._requests);
            Assert.Equal("{}", request.ConvertPayloadToString());
            await cloud._client.PublishStringAsync(prefix + "edge/provisioning/response",
                $"{{\"deviceId\":\"{cloud.DeviceId}\",\"tenantId\":\"{TenantId}\"}}", MqttQualityOfServiceLevel.AtLeastOnce);
            return cloud;
        }

        public Task Command(string name, JObject command) =>
            _client.PublishStringAsync($"{_prefix}command/{DeviceId}/req/{name}", command.ToString(), MqttQualityOfServiceLevel.AtLeastOnce);

        /// <summary>
        /// The next twin modification the Commander reports for this device.
        /// </summary>
        public async Task<JObject> NextEvent()
        {
            var payload = JObject.Parse((await Take(_events)).ConvertPayloadToString());
            Assert.Equal(DeviceId.Replace(':', '/') + "/things/twin/commands/modify", (string)payload["topic"]!);
            return payload;
        }

        public async ValueTask DisposeAsync()
        {
            await _client.PublishStringAsync(_prefix + "edge/connection", "", retain: true);
            await _client.PublishStringAsync(_prefix + "edge/connection", "{\"connected\":false}", MqttQualityOfServiceLevel.AtLeastOnce);
            await _client.DisconnectAsync();
            _client.Dispose();
        }

        private static async Task<T> Take<T>(BlockingCollection<T> queue)
        {
            return await Task.Run(() => queue.TryTake(out var item, Wait) ? item : throw new TimeoutException("nothing arrived"));
        }
    }

    /// <summary>
    /// The component repository (metadata zips and packages) on 127.0.0.1.
    /// </summary>
    private sealed class Repository : IDisposable
    {
        public readonly Dictionary<string, byte[]> Files = new();
        public readonly string Url;
        private readonly HttpListener _listener = new();

        public Repository()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    if (Files.TryGetValue(context.Request.Url!.AbsolutePath, out var bytes))
                        await context.Response.OutputStream.WriteAsync(bytes);
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => _listener.Close();
    }
}
