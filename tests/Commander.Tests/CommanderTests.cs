using System.Collections.Concurrent;
using Akka.Cluster;
using Akka.Configuration;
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
        AwaitCondition(() => Up().Contains(5373) && Up().Contains(5374) && cluster.SelfMember.Status == MemberStatus.Up, Wait);

        Assert.Contains("executor", cluster.State.Members.Single(m => m.Address.Port == 5374).Roles);
        _commander.WaitFor("Installation.Commander (Info): Actors Created");
        Assert.DoesNotContain("ActorInitializationException", _commander.CommanderOutput);
    }

    [Fact]
    public async Task The_cloud_provisions_the_Commander_over_the_broker_and_receives_its_twin()
    {
        const string tenantId = "tenant-3";
        string deviceId = "org.example:device-" + Guid.NewGuid().ToString("N")[..8];
        string prefix = _commander.TopicPrefix;
        var requests = new BlockingCollection<MqttApplicationMessage>();
        var events = new BlockingCollection<MqttApplicationMessage>();

        using var cloud = new MqttClientFactory().CreateMqttClient();
        cloud.ApplicationMessageReceivedAsync += e =>
        {
            (e.ApplicationMessage.Topic.EndsWith("request") ? requests : events).Add(e.ApplicationMessage);
            return Task.CompletedTask;
        };
        await cloud.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883)
            .WithClientId("commander-cloud-" + Guid.NewGuid().ToString("N"))
            .WithCredentials("mqtt-tests", "mqtt-tests-password").Build());
        await cloud.SubscribeAsync(prefix + "edge/provisioning/request", MqttQualityOfServiceLevel.AtLeastOnce);
        await cloud.SubscribeAsync($"{prefix}event/{tenantId}/{deviceId}", MqttQualityOfServiceLevel.AtLeastOnce);

        // Retained, so it reaches the Commander whenever its subscription to the connection topic arrives.
        await cloud.PublishStringAsync(prefix + "edge/connection", "{\"connected\":true}", MqttQualityOfServiceLevel.AtLeastOnce, retain: true);
        try
        {
            var request = await Take(requests);
            Assert.Equal("{}", request.ConvertPayloadToString());
            await cloud.PublishStringAsync(prefix + "edge/provisioning/response",
                $"{{\"deviceId\":\"{deviceId}\",\"tenantId\":\"{tenantId}\"}}", MqttQualityOfServiceLevel.AtLeastOnce);

            var features = new Dictionary<string, JObject>();
            while (!features.ContainsKey("/features/SoftwareUpdatable") || !features.ContainsKey("/features/NetworkInterfaces"))
            {
                var message = await Take(events);
                var payload = JObject.Parse(message.ConvertPayloadToString());
                Assert.Equal(deviceId.Replace(':', '/') + "/things/twin/commands/modify", (string)payload["topic"]!);
                features[(string)payload["path"]!] = payload;
            }

            // The installed packages (011) and this machine's operating system and network interfaces.
            var software = features["/features/SoftwareUpdatable"]["value"]!["properties"]!["status"]!;
            Assert.NotNull(software["installedDependencies"]);
            Assert.NotEmpty(((JObject)software["contextDependencies"]!).Properties());
            var interfaces = (JObject)features["/features/NetworkInterfaces"]["value"]!["properties"]!["status"]!["interfaces"]!;
            Assert.Contains(interfaces.Properties(), p => (string?)p.Value["iPv4"] == "127.0.0.1");
        }
        finally
        {
            await cloud.PublishStringAsync(prefix + "edge/connection", "", retain: true);
        }
    }

    private static async Task<T> Take<T>(BlockingCollection<T> queue)
    {
        return await Task.Run(() => queue.TryTake(out var item, Wait) ? item : throw new TimeoutException("nothing arrived"));
    }
}
