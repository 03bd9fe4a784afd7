/*
 * Checks the MQTT client actor end to end through a broker. Tests drive it by publishing on the
 * MQTT pub-sub topic and listen on the MqttHeartbeat and MQTTMessage topics. Plain MQTTnet clients
 * made by BrokerClient act as the other side. Each test subscribes its probes before
 * StartConnected creates the actor, so the first MqttConnected is not missed. Each test also uses
 * a topic with a fresh GUID, so no other test's messages match.
 */
using System.Text;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using Ixdalin.M2Mqtt.Akka;
using Ixdalin.M2Mqtt.Akka.Actors;
using Ixdalin.M2Mqtt.Akka.Messages.Commands;
using Ixdalin.M2Mqtt.Akka.Messages.Events;
using Ixdalin.M2Mqtt.Akka.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MQTTnet;
using MqttBodyMessage = Ixdalin.M2Mqtt.Akka.Messages.MqttBodyMessage;
using MqttClientOptions = Ixdalin.M2Mqtt.Akka.MqttClientOptions;
using Tests.Shared;

namespace Mqtt.Tests;

/// <summary>
/// The Commander's MQTT client (ClusterMqttClientActor with its MqttClientActor child) against the mosquitto broker
/// on 127.0.0.1:1883 that tests/Mqtt.Tests/mosquitto.sh starts. The settings come from appsettings.json, registered
/// as 025_InstallationCommander's M2MQTTConfiguration registers them.
/// </summary>
public sealed class ClusterMqttClientActorTests : OneNodeClusterTestKit
{
    private readonly IServiceProvider _services;

    /// <summary>
    /// Chaining through the private constructor lets one service provider go to the base class and
    /// also be kept in _services.
    /// </summary>
    public ClusterMqttClientActorTests() : this(BuildServices())
    {
    }

    private ClusterMqttClientActorTests(IServiceProvider services)
        : base(services)
    {
        _services = services;
    }

    /// <summary>
    /// The registrations of 025's AddM2MQTTServices, over appsettings.json with a client id of this test's own.
    /// </summary>
    private static IServiceProvider BuildServices()
    {
        // A fresh client id for each instance keeps different tests' sessions apart. The broker
        // lets only one connection hold an id, which the reconnect test relies on.
        IConfiguration configuration = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string?> { ["MQTT:ClientID"] = "mqtt-tests-" + Guid.NewGuid().ToString("N") })
            .Build();

        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.Configure<MqttClientOptions>(configuration.GetSection(MqttClientOptions.Options));
        // With the validator registered, invalid settings throw when the options are first read.
        services.AddSingleton<IValidateOptions<MqttClientOptions>, ValidateMqttClientOptions>();
        services.AddScoped(typeof(IMqttClientService), typeof(MqttClientService));
        services.AddScoped(typeof(IM2MqttActorFactory), typeof(M2MqttActorFactory));
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// Gives the MQTT section bound from appsettings.json, with this instance's client id.
    /// </summary>
    private MqttClientOptions Settings => _services.GetRequiredService<IOptionsMonitor<MqttClientOptions>>().CurrentValue;

    /// <summary>Creates the actor as 025's InitializationService does and waits for its connect heartbeat.</summary>
    private IActorRef StartConnected(Akka.TestKit.TestProbe heartbeat)
    {
        // The actor is named by nameof, so only one such actor can exist per actor system.
        var actor = Sys.ActorOf(DependencyResolver.For(Sys).Props<ClusterMqttClientActor>(), nameof(ClusterMqttClientActor));
        heartbeat.ExpectMsg<MqttConnected>(Wait);
        return actor;
    }

    /// <summary>A plain MQTTnet client with the settings' credentials, standing for another party on the broker.</summary>
    private async Task<IMqttClient> BrokerClient(string clientId)
    {
        var client = new MqttClientFactory().CreateMqttClient();
        var options = new MqttClientOptionsBuilder()
            .WithTcpServer(Settings.BrokerURI, 1883)
            .WithClientId(clientId)
            .WithCredentials(Settings.Username, Settings.Password)
            .Build();
        var result = await client.ConnectAsync(options);
        // A failure here means the broker refused the settings' address or credentials before the
        // actor is involved.
        Assert.Equal(MqttClientConnectResultCode.Success, result.ResultCode);
        return client;
    }

    [Fact]
    public async Task A_broker_message_on_a_self_subscribed_topic_reaches_MQTTMessage()
    {
        string topic = $"tests/{Guid.NewGuid():N}/in";
        using var publisher = await BrokerClient("publisher-" + Guid.NewGuid().ToString("N"));

        var heartbeat = SubscribedProbe("MqttHeartbeat");
        var messages = SubscribedProbe("MQTTMessage");
        StartConnected(heartbeat);

        Mediator.Tell(new Publish("MQTT", new MqttSelfSubscribe(new[] { topic }, new byte[] { 1 })));

        // Nothing tells when the subscription is in place, so the cloud side publishes until it arrives.
        MqttBodyMessage? received = null;
        // The loop makes at most Wait.TotalSeconds tries of about one second each. QoS 1 may
        // deliver a message twice, but the first one received ends the loop.
        for (var attempt = 0; received is null && attempt < Wait.TotalSeconds; attempt++)
        {
            await publisher.PublishStringAsync(topic, "hello", MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce);
            received = messages.ReceiveOne(TimeSpan.FromSeconds(1)) as MqttBodyMessage;
        }

        Assert.NotNull(received);
        Assert.Equal(topic, received.Topic);
        Assert.Equal("hello", Encoding.UTF8.GetString(received.Body));
    }

    [Fact]
    public async Task An_MqttPublish_on_MQTT_reaches_a_broker_subscriber()
    {
        string topic = $"tests/{Guid.NewGuid():N}/out";
        // RunContinuationsAsynchronously keeps the test's continuation off the client's receive
        // handler. TrySetResult ignores a second delivery instead of throwing.
        var delivered = new TaskCompletionSource<MqttApplicationMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var subscriber = await BrokerClient("subscriber-" + Guid.NewGuid().ToString("N"));
        subscriber.ApplicationMessageReceivedAsync += e => { delivered.TrySetResult(e.ApplicationMessage); return Task.CompletedTask; };
        // The subscriber is in place before the actor starts, so the actor's publish cannot come
        // before it.
        await subscriber.SubscribeAsync(topic, MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce);

        StartConnected(SubscribedProbe("MqttHeartbeat"));

        Mediator.Tell(new Publish("MQTT", new MqttPublish(topic, Encoding.UTF8.GetBytes("to the broker"), 1, false)));

        // WaitAsync throws TimeoutException if nothing arrives within Wait.
        var message = await delivered.Task.WaitAsync(Wait);
        Assert.Equal("to the broker", message.ConvertPayloadToString());
    }

    [Fact]
    public async Task Reconnects_when_the_broker_closes_the_connection()
    {
        var heartbeat = SubscribedProbe("MqttHeartbeat");
        StartConnected(heartbeat);

        // A second client with the same client id makes the broker close the actor's connection.
        using (var intruder = await BrokerClient(Settings.ClientID))
        {
            // The disconnect must be reported before the reconnect. The intruder is still
            // connected, so the actor's reconnect takes the id back from it in turn.
            heartbeat.ExpectMsg<MqttDisconnected>(Wait);
            heartbeat.ExpectMsg<MqttConnected>(Wait);
        }
    }

    [Fact]
    public async Task MqttDisconnect_closes_the_connection_for_good()
    {
        string topic = $"tests/{Guid.NewGuid():N}/out";
        var delivered = new TaskCompletionSource<MqttApplicationMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var subscriber = await BrokerClient("subscriber-" + Guid.NewGuid().ToString("N"));
        subscriber.ApplicationMessageReceivedAsync += e => { delivered.TrySetResult(e.ApplicationMessage); return Task.CompletedTask; };
        await subscriber.SubscribeAsync(topic, MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce);

        var heartbeat = SubscribedProbe("MqttHeartbeat");
        var actor = StartConnected(heartbeat);

        // As 025's StopAsync does.
        actor.Tell(new MqttDisconnect());
        // No heartbeat within a second: a deliberate disconnect reports no MqttDisconnected and
        // starts no reconnect in that time.
        heartbeat.ExpectNoMsg(TimeSpan.FromSeconds(1));

        Mediator.Tell(new Publish("MQTT", new MqttPublish(topic, Encoding.UTF8.GetBytes("after the stop"), 1, false)));
        await Task.Delay(TimeSpan.FromSeconds(1));
        // The check covers only the second after the publish, during which the subscriber must
        // receive nothing.
        Assert.False(delivered.Task.IsCompleted);
    }
}
