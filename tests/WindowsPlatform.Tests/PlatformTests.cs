/*
 * Builds the Platform actor through the library's own service collection and actor registry
 * extensions, then asks it two queries under one correlation id. The constructor must register the
 * actors before Get<Platform> can return them. Replies are read through Outcome.Ok and checked
 * against the host's own interface and boot facts.
 */
using System.Net.NetworkInformation;
using Akka.Actor;
using Akka.Actor.Setup;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.WindowsPlatform.Akka.Actors;
using Ixdalin.WindowsPlatform.Akka.Configurations;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Microsoft.Extensions.DependencyInjection;

namespace WindowsPlatform.Tests;

/// <summary>
/// The newer Platform actor, registered as the UI (039) and DIP (077) register it and asked by correlation id.
/// </summary>
public class PlatformTests : Akka.TestKit.Xunit2.TestKit
{
    private readonly IActorRef _platform;

    public PlatformTests() : base(Setup(), "SystemManagementUI")
    {
        var registry = Akka.Hosting.ActorRegistry.For(Sys);
        registry.ConfigureActorRegistryWindowsPlatform(Sys, DependencyResolver.For(Sys).Resolver);
        // Get throws if the registration call above did not register Platform.
        _platform = registry.Get<Platform>();
    }

    private static ActorSystemSetup Setup() =>
        BootstrapSetup.Create().And(DependencyResolverSetup.Create(
            new Microsoft.Extensions.DependencyInjection.ServiceCollection().ConfigureServiceCollectionWindowsPlatform().BuildServiceProvider()));

    [Fact]
    public void Operating_system_and_network_interfaces_carry_the_fields_the_consumers_read()
    {
        var correlationId = Guid.NewGuid();

        // .Result blocks and wraps any failure, such as a timeout, in an AggregateException.
        var system = _platform.Ask<MappedOperationSystemInfo>(new MapOperationSystemInfo(correlationId), TimeSpan.FromSeconds(10)).Result;
        var interfaces = _platform.Ask<MappedNetworkInterfacesInfo>(new MapNetworkInterfacesInfo(correlationId), TimeSpan.FromSeconds(10)).Result;

        // The reply echoes the query's correlation id; both queries reuse the same id.
        Assert.Equal(correlationId, system.CorrelationId);
        // The indexer throws if no entry is keyed "Windows".
        var windows = system.Outcome.Ok["Windows"];
        // The boot timestamp must be positive and not later than now, in Unix seconds.
        Assert.InRange(windows.LastBootUpTimeStamp, 1, DateTimeOffset.Now.ToUnixTimeSeconds());
        var loopback = NetworkInterface.GetAllNetworkInterfaces().Single(x => x.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        Assert.Equal(NetworkInterfaceType.Loopback, interfaces.Outcome.Ok[loopback.Name].Type);
        Assert.Equal(loopback.OperationalStatus, interfaces.Outcome.Ok[loopback.Name].Status);
    }
}
