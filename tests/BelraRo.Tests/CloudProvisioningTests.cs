/*
 * Runs the Commander's cloud provisioning end to end. BuildServices makes a configuration and a
 * single scope whose topics and MQTT client id are unique to this run, and the same provider goes
 * to the test kit and to the _services field. In the test, a probe answers the device, hardware
 * and package requests, a plain MQTT client subscribes as the cloud, and the actors start. The
 * cloud then repeats the connection message until the provisioning request arrives and answers it
 * with a device and tenant. The test waits for FinishProvision and for four twin features, removes
 * the retained message, and checks each feature against the data it supplied and this machine.
 */
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Text;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using Akka.TestKit;
using Ixdalin.BelraRo.Akka;
using Ixdalin.BelraRo.Akka.Actors;
using Ixdalin.BelraRo.Akka.DTO;
using Ixdalin.BelraRo.Akka.DTO.Interface;
using Ixdalin.BelraRo.Akka.MQTT;
using Ixdalin.BelraRo.Akka.MQTT.Actors;
using Ixdalin.BelraRo.Akka.MQTT.Services;
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.BelraRo.Akka.Services;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.Actors;
using Ixdalin.Ditto.Akka.Services;
using Ixdalin.Ditto.Akka.Services.Contract;
using Ixdalin.M2Mqtt.Akka;
using Ixdalin.M2Mqtt.Akka.Actors;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Ixdalin.M2Mqtt.Akka.Services;
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json.Linq;
using MqttClientOptions = Ixdalin.M2Mqtt.Akka.MqttClientOptions;
using Tests.Shared;

namespace BelraRo.Tests;

/// <summary>
/// The Commander's cloud side against the mosquitto broker on 127.0.0.1:1883 (tests/Mqtt.Tests/mosquitto.sh): the
/// actors made as 025_InstallationCommander's InitializationService makes them, over the services its
/// M2MQTTConfiguration, BelraRoConfiguration and WindowsPlatformConfiguration register. The test plays the cloud
/// with a plain MQTT client; a probe stands for 007 (device type, hardware details) and 011 (installed packages).
/// Topics and client ids are this test's own, so other tests may share the broker.
/// </summary>
public sealed class CloudProvisioningTests : OneNodeClusterTestKit
{
    private readonly IServiceProvider _services;
    /// <summary>
    /// xUnit needs a parameterless constructor. Chaining through the private one lets a single
    /// built provider reach both the base test kit and the _services field.
    /// </summary>
    public CloudProvisioningTests() : this(BuildServices())
    {
    }

    private CloudProvisioningTests(IServiceProvider services)
        : base(services)
    {
        _services = services;
    }

    /// <summary>
    /// 025's registrations over appsettings.json, with a client id and topics of this test's own; resolved from one
    /// scope as the InitializationService does.
    /// </summary>
    private static IServiceProvider BuildServices()
    {
        // The GUID in "N" format is 32 hex digits with no dashes, so this run's topics cannot meet
        // those of another run on the same broker.
        string prefix = $"belraro-tests/{Guid.NewGuid():N}/";
        var json = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
        // Every child of the options section must be a plain string value, since each Value is
        // used as a string. For example, "belraro-tests/request" becomes
        // "belraro-tests/<guid>/request".
        var own = json.GetSection(BelraRoMqttOptions.Options).GetChildren()
            .ToDictionary(x => $"{BelraRoMqttOptions.Options}:{x.Key}", x => (string?)x.Value!.Replace("belraro-tests/", prefix));
        // An MQTT broker drops the existing connection when another client connects with the same
        // client id, so each run gets its own.
        own["MQTT:ClientID"] = "belraro-tests-" + Guid.NewGuid().ToString("N");
        // The in-memory source is added after the JSON one, so its keys override those of
        // appsettings.json.
        IConfiguration configuration = new ConfigurationBuilder().AddConfiguration(json).AddInMemoryCollection(own).Build();

        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        // M2MQTTConfiguration
        services.Configure<MqttClientOptions>(configuration.GetSection(MqttClientOptions.Options));
        // These validators run the first time the options Value is read, and a failure throws
        // there.
        services.AddSingleton<IValidateOptions<MqttClientOptions>, ValidateMqttClientOptions>();
        services.AddScoped(typeof(IMqttClientService), typeof(MqttClientService));
        services.AddScoped(typeof(IM2MqttActorFactory), typeof(M2MqttActorFactory));
        // BelraRoConfiguration
        services.AddScoped(typeof(IDittoService), typeof(DittoService));
        services.AddScoped(typeof(IHardwareDrivesFeatureService), typeof(HardwareDrivesFeatureService));
        services.AddScoped(typeof(ITypePlateFeatureService), typeof(TypePlateFeatureService));
        services.AddScoped(typeof(INetworkInterfacesFeatureService), typeof(NetworkInterfacesFeatureService));
        services.AddScoped(typeof(ISoftwareUpdatableFeatureService), typeof(SoftwareUpdatableFeatureService));
        services.AddScoped(typeof(IDeviceHealthFeatureService), typeof(DeviceHealthFeatureService));
        services.AddScoped(typeof(IDittoActorFactory), typeof(DittoActorFactory));
        services.AddScoped(typeof(IBelraRoProvisioningMap), typeof(BelraRoProvisioningMap));
        services.Configure<BelraRoMqttOptions>(configuration.GetSection("BelraRoMqtt"));
        services.AddSingleton<IValidateOptions<BelraRoMqttOptions>, ValidateBelraRoMqttOptions>();
        services.AddScoped(typeof(IMqttBelraRoMap), typeof(MqttBelraRoMap));
        // WindowsPlatformConfiguration
        services.AddScoped(typeof(IWindowsPlatformActorFactory), typeof(WindowsPlatformActorFactory));
        services.AddScoped(typeof(IHardwareInfoService), typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService), typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService), typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService), typeof(WindowsSoftwareInfoService));
        // All actors resolve from this one scope, so each scoped service is a single instance
        // shared among them.
        return services.BuildServiceProvider().CreateScope().ServiceProvider;
    }

    private BelraRoMqttOptions Topics => _services.GetRequiredService<IOptions<BelraRoMqttOptions>>().Value;

    private MqttClientOptions Broker => _services.GetRequiredService<IOptions<MqttClientOptions>>().Value;

    /// <summary>The Commander's cloud actors, in InitializationService's order, once the MQTT client is connected.</summary>
    private void StartCommander()
    {
        // The probe is registered before any actor exists, so the MqttConnected sent once the
        // client connects cannot slip past it.
        var heartbeat = SubscribedProbe("MqttHeartbeat");
        // The Props it makes build each actor with constructor arguments from the provider that
        // the actor system was set up with.
        var di = DependencyResolver.For(Sys);
        Sys.ActorOf(di.Props<ClusterMqttClientActor>(), nameof(ClusterMqttClientActor));
        Sys.ActorOf(di.Props<MqttBelraRoMapActor>(), nameof(MqttBelraRoMapActor));
        // Three actors are named differently from their classes. These names are their paths under
        // /user, so they stay as written.
        Sys.ActorOf(di.Props<BelraRoProvisioningMapActor>(), "ProvisioningInfo");
        Sys.ActorOf(di.Props<BelraRoProvisioningActor>(), nameof(BelraRoProvisioningActor));
        Sys.ActorOf(di.Props<BelraRoActor>(), nameof(BelraRoActor));
        Sys.ActorOf(di.Props<DittoMapActor>(), "DigitalTwinInfo");
        Sys.ActorOf(di.Props<WindowsPlatformActor>(), "PlatformInfo");
        // This waits up to Wait for the broker connection. Without it, the cloud could publish
        // before the Commander's client is connected.
        heartbeat.ExpectMsg<MqttConnected>(Wait);
    }

    /// <summary>
    /// Answers what 007 (BelraRoDIPMapActor) and 011 (BelraRoInstallationDomainMapActor) answer, as they publish it.
    /// </summary>
    private void StandInForDipAndInstallationDomain(IPackageDetails package, DeviceHardwareDetails hardware)
    {
        // The auto-pilot answers each request as it arrives, so the test thread never has to
        // receive these messages.
        var probe = SubscribedProbe("MapDeviceTypeDetails", "MapDeviceHardwareDetails", "MapPackagesInstalled");
        probe.SetAutoPilot(new DelegateAutoPilot((_, message) =>
        {
            switch (message)
            {
                case MapDeviceTypeDetails msg:
                    // The reply carries the request's RequesterId back. Its device type DIP with
                    // variant "Standard" is expected later as "dip:Standard".
                    Mediator.Tell(new Publish(nameof(MappedDeviceTypeDetails),
                        new MappedDeviceTypeDetails(msg.RequesterId, new DeviceType(BelraRoDeviceTypes.DIP, "Standard"))));
                    break;
                case MapDeviceHardwareDetails msg:
                    Mediator.Tell(new Publish(nameof(MappedDeviceHardwareDetails), new MappedDeviceHardwareDetails(msg.RequesterId, hardware)));
                    break;
                case MapPackagesInstalled msg:
                    // There is one installed package, keyed by its name. The test later reads
                    // SelreDor's version, 2.15.1, from installedDependencies.
                    Mediator.Tell(new Publish(nameof(MappedPackagesInstalled),
                        new MappedPackagesInstalled(msg.RequestorId, new[] { KeyValuePair.Create(package.Name, package) })));
                    break;
            }
            // KeepRunning keeps the auto-pilot answering every later request, not just the first
            // one.
            return AutoPilot.KeepRunning;
        }));
    }

    /// <summary>A plain MQTTnet client with the broker credentials, playing the cloud.</summary>
    private async Task<IMqttClient> Cloud(Action<MqttApplicationMessage> received)
    {
        var client = new MqttClientFactory().CreateMqttClient();
        // MQTTnet raises this on its own thread, which is why the test hands messages over through
        // BlockingCollection queues.
        client.ApplicationMessageReceivedAsync += e => { received(e.ApplicationMessage); return Task.CompletedTask; };
        // The broker host comes from the options, but the port is fixed at 1883.
        var options = new MqttClientOptionsBuilder()
            .WithTcpServer(Broker.BrokerURI, 1883)
            .WithClientId("belraro-cloud-" + Guid.NewGuid().ToString("N"))
            .WithCredentials(Broker.Username, Broker.Password)
            .Build();
        await client.ConnectAsync(options);
        return client;
    }

    private static async Task<T> Take<T>(BlockingCollection<T> queue)
    {
        // TryTake blocks, so it runs on a pool thread. If nothing arrives within Wait, this throws
        // instead of hanging the test.
        return await Task.Run(() => queue.TryTake(out var item, Wait) ? item : throw new TimeoutException("nothing arrived"));
    }

    [Fact]
    public async Task The_cloud_connects_provisions_the_device_and_receives_its_twin_features()
    {
        const string tenantId = "tenant-7";
        string deviceId = "org.example:device-" + Guid.NewGuid().ToString("N")[..8];
        // Both placeholders are filled in. A template "x/{tenantId}/{deviceId}" would become
        // "x/tenant-7/org.example:device-1a2b3c4d".
        string eventTopic = Topics.EventTopic.Replace("{tenantId}", tenantId).Replace("{deviceId}", deviceId);
        var package = new PackageDetails("SelreDor", "2.15.1", "Ixdalin", "Application");
        var hardware = new DeviceHardwareDetails("Maker", "SN-1", "Model-7", "SKU-9", Environment.MachineName, "cpu-x", "16 GB",
                                                 "Desktop", "Family", "CTN-3");
        StandInForDipAndInstallationDomain(package, hardware);

        var requests = new BlockingCollection<MqttApplicationMessage>();
        var events = new BlockingCollection<MqttApplicationMessage>();
        // Only the request topic goes to requests. Everything else, that is, the event topic, goes
        // to events.
        using var cloud = await Cloud(m => (m.Topic == Topics.RequestTopic ? requests : events).Add(m));
        await cloud.SubscribeAsync(Topics.RequestTopic, MqttQualityOfServiceLevel.AtLeastOnce);
        await cloud.SubscribeAsync(eventTopic, MqttQualityOfServiceLevel.AtLeastOnce);
        var finished = SubscribedProbe(nameof(FinishProvision));

        StartCommander();
        // Nothing tells when the device has subscribed the connection topic (a retained message delivered at the
        // subscription itself can be missed), so the cloud announces the connection until the request comes.
        MqttApplicationMessage? request = null;
        // Each attempt waits up to 2 s, so the loop spends about Wait in total. A Wait of 30 s
        // allows 15 attempts.
        for (var attempt = 0; request is null && attempt < Wait.TotalSeconds / 2; attempt++)
        {
            await cloud.PublishStringAsync(Topics.ConnectionTopic, "{\"connected\":true}", MqttQualityOfServiceLevel.AtLeastOnce, retain: true);
            request = requests.TryTake(out var item, TimeSpan.FromSeconds(2)) ? item : null;
        }

        Assert.NotNull(request);
        // The device asks to be provisioned with an empty JSON object.
        Assert.Equal("{}", request.ConvertPayloadToString());

        await cloud.PublishStringAsync(Topics.ResponseTopic, $"{{\"deviceId\":\"{deviceId}\",\"tenantId\":\"{tenantId}\"}}", MqttQualityOfServiceLevel.AtLeastOnce);

        var provisioned = finished.ExpectMsg<FinishProvision>(Wait);
        Assert.Equal(deviceId, provisioned.DeviceId);
        Assert.Equal(eventTopic, provisioned.TopicPublish);
        Assert.Equal(Topics.CommandTopic.Replace("{deviceId}", deviceId), provisioned.TopicSubscribe);

        // Features are keyed by their path, so a repeated feature replaces the earlier one and the
        // loop waits for four distinct paths.
        var features = new Dictionary<string, JObject>();
        while (features.Count < 4)
        {
            var message = await Take(events);
            // A subscriber gets the lower of the publish and subscription QoS. The subscription is
            // AtLeastOnce, so QoS 1 here shows the device published with at least QoS 1.
            Assert.Equal(MqttQualityOfServiceLevel.AtLeastOnce, message.QualityOfServiceLevel);
            var payload = JObject.Parse(message.ConvertPayloadToString());
            features[(string)payload["path"]!] = payload;
        }
        // An empty retained payload deletes the broker's retained message, so later subscribers do
        // not see a stale connected flag.
        await cloud.PublishStringAsync(Topics.ConnectionTopic, "", retain: true);

        foreach (var payload in features.Values)
        {
            // The colon in the device id becomes a slash, so "org.example:device-1a2b3c4d" gives
            // "org.example/device-1a2b3c4d/things/twin/commands/modify".
            Assert.Equal(deviceId.Replace(':', '/') + "/things/twin/commands/modify", (string)payload["topic"]!);
        }

        // The type plate as 007 handed it on.
        var typePlate = features["/features/TypePlate"]["value"]!["properties"]!["status"]!["typePlate"]!;
        Assert.Equal("SN-1", (string)typePlate["serialNumber"]!);
        Assert.Equal(Environment.MachineName, (string)typePlate["details"]!["hostName"]!);

        // The device type and packages (007, 011) with this machine's operating system.
        var software = features["/features/SoftwareUpdatable"]["value"]!["properties"]!["status"]!;
        Assert.Equal("dip:Standard", (string)software["softwareModuleType"]!);
        Assert.Equal("2.15.1", (string)software["installedDependencies"]!["SelreDor"]!["version"]!);
        // Single throws unless exactly one context dependency is present.
        Assert.NotEmpty((string)((JObject)software["contextDependencies"]!).Properties().Single().Value["name"]!);

        // This machine's drives and network interfaces.
        var drives = (JObject)features["/features/HardwareDrives"]["value"]!["properties"]!["status"]!["hardDrives"]!;
        // Only fixed drives that are ready count. Sizes are whole GB by integer division:
        // 500,107,862,016 bytes / 1,073,741,824 gives 465.
        var fixedDrives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && x.IsReady).ToList();
        // Both sides are sorted, because neither the drive order nor the JSON property order is
        // fixed.
        Assert.Equal(fixedDrives.Select(x => x.Name).Order(), drives.Properties().Select(x => x.Name).Order());
        Assert.All(fixedDrives, x => Assert.Equal(x.TotalSize / 1073741824, (long)drives[x.Name]!["sizeInGB"]!));
        var interfaces = (JObject)features["/features/NetworkInterfaces"]["value"]!["properties"]!["status"]!["interfaces"]!;
        Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Select(x => x.Name).Order(), interfaces.Properties().Select(x => x.Name).Order());
        // This expects exactly one loopback interface on the machine; Single throws for none or
        // several.
        var loopback = NetworkInterface.GetAllNetworkInterfaces().Single(x => x.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        Assert.Equal("127.0.0.1", (string)interfaces[loopback.Name]!["iPv4"]!);
    }
}
