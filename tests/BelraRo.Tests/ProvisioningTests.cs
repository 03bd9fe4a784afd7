/*
 * Tests the device provisioning flow and the twin status reporting by starting the actors in a
 * one-node cluster, built through Akka dependency injection from a service provider made here. The
 * tests reach the actors only through the distributed pub/sub mediator. Each test subscribes a
 * probe to the topics the actors publish on. It then feeds inputs with PublishWhenSubscribed, so
 * no input is published before the actor under test has subscribed to its topic. The assertions
 * read the topic strings and JSON bodies of what the actors publish.
 */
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
using Ixdalin.BelraRo.Akka.Messages.Commands;
using Ixdalin.BelraRo.Akka.Messages.Events;
using Ixdalin.BelraRo.Akka.Services;
using Ixdalin.Ditto.Akka;
using Ixdalin.Ditto.Akka.Actors;
using Ixdalin.Ditto.Akka.Services;
using Ixdalin.Ditto.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Tests.Shared;

namespace BelraRo.Tests;

/// <summary>
/// The provisioning state machine (BelraRoProvisioningActor with "/user/ProvisioningInfo") and the twin reporter
/// (BelraRoActor with "/user/DigitalTwinInfo"), made as 025 makes them and driven through the pub/sub topics that
/// 034's MqttBelraRoMapActor and the installation domain publish on.
/// </summary>
public sealed class ProvisioningTests : OneNodeClusterTestKit
{
    public ProvisioningTests()
        : base(Services())
    {
    }

    /// <summary>The provisioning map and Ditto services of 025's BelraRoConfiguration.</summary>
    private static IServiceProvider Services()
    {
        // Every service is registered as scoped, and the provider returned at the end belongs to
        // one scope created from the built root provider.
        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.AddScoped(typeof(IDittoService), typeof(DittoService));
        services.AddScoped(typeof(IHardwareDrivesFeatureService), typeof(HardwareDrivesFeatureService));
        services.AddScoped(typeof(ITypePlateFeatureService), typeof(TypePlateFeatureService));
        services.AddScoped(typeof(INetworkInterfacesFeatureService), typeof(NetworkInterfacesFeatureService));
        services.AddScoped(typeof(ISoftwareUpdatableFeatureService), typeof(SoftwareUpdatableFeatureService));
        services.AddScoped(typeof(IDeviceHealthFeatureService), typeof(DeviceHealthFeatureService));
        services.AddScoped(typeof(IDittoActorFactory), typeof(DittoActorFactory));
        services.AddScoped(typeof(IBelraRoProvisioningMap), typeof(BelraRoProvisioningMap));
        return services.BuildServiceProvider().CreateScope().ServiceProvider;
    }

    /// <summary>Publishes on a topic once the actor under test has subscribed to it.</summary>
    private void PublishWhenSubscribed(string topic, object message)
    {
        // AwaitAssert repeats the GetTopics query until the topic is among the mediator's current
        // topics or Wait runs out. A Publish sent before the actor subscribes would have no
        // subscriber to reach.
        AwaitAssert(() =>
        {
            var topics = Mediator.Ask<CurrentTopics>(GetTopics.Instance, Wait).GetAwaiter().GetResult();
            Assert.Contains(topic, topics.Topics);
        }, Wait);
        Mediator.Tell(new Publish(topic, message));
    }

    /// <summary>
    /// ConnectionUpdated and Provisioned carry their JSON payload as bytes, which is why
    /// RequestIdentifier's Content is turned back into a string with UTF-8 below.
    /// </summary>
    private static byte[] Json(string json) => Encoding.UTF8.GetBytes(json);

    [Fact]
    public void A_disconnect_after_provisioning_cancels_it_and_a_new_connection_asks_again()
    {
        var di = DependencyResolver.For(Sys);
        Sys.ActorOf(di.Props<BelraRoProvisioningMapActor>(), "ProvisioningInfo");
        Sys.ActorOf(di.Props<BelraRoProvisioningActor>(), nameof(BelraRoProvisioningActor));
        // The returned probe receives what the provisioning actor publishes on these three topics,
        // standing in the place of the cloud side.
        var cloudSide = SubscribedProbe(nameof(RequestIdentifier), nameof(FinishProvision), nameof(CancelProvision));

        PublishWhenSubscribed(nameof(ConnectionUpdated), new ConnectionUpdated(Json("{\"connected\":true}")));
        // A connected:true update must make the actor ask for an identifier with an empty JSON
        // object as content.
        Assert.Equal("{}", Encoding.UTF8.GetString(cloudSide.ExpectMsg<RequestIdentifier>(Wait).Content));

        // A response without a device id provisions nothing.
        PublishWhenSubscribed(nameof(Provisioned), new Provisioned(Json("{\"tenantId\":\"t\"}"), "cmd/{deviceId}", "evt/{tenantId}/{deviceId}"));
        // Silence for 500 ms shows that a response with a tenantId but no deviceId leads to no
        // FinishProvision.
        cloudSide.ExpectNoMsg(TimeSpan.FromMilliseconds(500));

        // The templates are filled from this response: {deviceId} becomes ns:dev, and {tenantId},
        // absent here, becomes empty.
        PublishWhenSubscribed(nameof(Provisioned), new Provisioned(Json("{\"deviceId\":\"ns:dev\"}"), "cmd/{deviceId}", "evt/{tenantId}/{deviceId}"));
        var finished = cloudSide.ExpectMsg<FinishProvision>(Wait);
        Assert.Equal("cmd/ns:dev", finished.TopicSubscribe);
        // With the empty tenant, evt/{tenantId}/{deviceId} turns into evt//ns:dev.
        Assert.Equal("evt//ns:dev", finished.TopicPublish);

        PublishWhenSubscribed(nameof(ConnectionUpdated), new ConnectionUpdated(Json("{\"connected\":false}")));
        // The disconnect cancels with the subscribe topic of the finished provisioning,
        // cmd/ns:dev.
        Assert.Equal("cmd/ns:dev", cloudSide.ExpectMsg<CancelProvision>(Wait).TopicUnsubscribe);

        PublishWhenSubscribed(nameof(ConnectionUpdated), new ConnectionUpdated(Json("{\"connected\":true}")));
        // After the cancel, a new connection starts over with a fresh RequestIdentifier.
        cloudSide.ExpectMsg<RequestIdentifier>(Wait);
    }

    [Fact]
    public void An_operation_status_from_before_provisioning_is_reported_once_provisioned_a_failure_also_as_last_failed()
    {
        var di = DependencyResolver.For(Sys);
        Sys.ActorOf(di.Props<DittoMapActor>(), "DigitalTwinInfo");
        Sys.ActorOf(di.Props<BelraRoActor>(), nameof(BelraRoActor));
        var modify = SubscribedProbe(nameof(ModifyCommand));

        // This status arrives before any FinishProvision, when the reporter has no event topic
        // yet, so nothing may be published for 500 ms.
        PublishWhenSubscribed(nameof(OperationStatusChanged), new OperationStatusChanged("corr-1", BelraRoperationStatus.FINISHED_ERROR,
            "download failed", BelraRoStatusCode.E_FAILED_DOWNLOAD, "SelreDor", "2.15.1"));
        modify.ExpectNoMsg(TimeSpan.FromMilliseconds(500));

        // Provisioning gives the event topic evt/t/ns:dev, on which every operation must then be
        // sent.
        PublishWhenSubscribed(nameof(FinishProvision), new FinishProvision("ns:dev", "cmd/ns:dev", "evt/t/ns:dev"));

        // The held status is sent now as one ModifyCommand with two operations.
        var operations = modify.ExpectMsg<ModifyCommand>(Wait).Operations;
        Assert.Equal(2, operations.Length);
        Assert.All(operations, x => Assert.Equal("evt/t/ns:dev", x.Topic));
        // Each operation body is JSON with a path and a value. Because the status is
        // FINISHED_ERROR, lastFailedOperation follows lastOperation, both carrying correlationId
        // corr-1.
        var paths = operations.Select(x => (string)JObject.Parse(x.Body)["path"]!).ToList();
        Assert.Equal(new[] { "/features/SoftwareUpdatable/properties/status/lastOperation", "/features/SoftwareUpdatable/properties/status/lastFailedOperation" }, paths);
        Assert.All(operations, x => Assert.Equal("corr-1", (string)JObject.Parse(x.Body)["value"]!["correlationId"]!));
    }
}
