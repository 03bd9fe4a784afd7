using Akka.Actor;
using Akka.Cluster;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Configuration;
using Akka.DependencyInjection;
using Akka.TestKit;

namespace Tests.Shared;

/// <summary>
/// A TestKit whose system is a cluster of one node on a free port of 127.0.0.1, that joins itself, with the part's
/// services for Akka's DI. Linked into the test projects whose actors meet on the cluster's pub/sub.
/// </summary>
public abstract class OneNodeClusterTestKit : Akka.TestKit.Xunit2.TestKit
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    private const string Hocon = @"
        akka.actor.provider = cluster
        akka.remote.dot-netty.tcp { hostname = 127.0.0.1, port = 0 }";

    protected OneNodeClusterTestKit(IServiceProvider services, string systemName = "SystemManagement")
        : base(BootstrapSetup.Create().WithConfig(ConfigurationFactory.ParseString(Hocon)).And(DependencyResolverSetup.Create(services)), systemName)
    {
        Cluster.Get(Sys).Join(Cluster.Get(Sys).SelfAddress);
        Mediator = DistributedPubSub.Get(Sys).Mediator;
    }

    protected IActorRef Mediator { get; }

    /// <summary>A probe subscribed to the topics, returned once the mediator has acknowledged each.</summary>
    protected TestProbe SubscribedProbe(params string[] topics)
    {
        var probe = CreateTestProbe();
        foreach (var topic in topics)
        {
            Mediator.Tell(new Subscribe(topic, probe.Ref), probe.Ref);
            probe.ExpectMsg<SubscribeAck>(Wait);
        }
        return probe;
    }
}
