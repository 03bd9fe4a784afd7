/*
 * Creates the SDK's top-level actors and records them in the Akka.Hosting actor registry, in two
 * groups: the subscription manager, and the peer-to-peer mappers and managers. Each actor is built
 * with resolver.Props, so its constructor arguments come from the DI container. Each is created
 * under its class's Name constant as its top-level actor name. Both methods return the same
 * registry, so the calls can be chained.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Hosting;
using Ixdalin.SelreDor.SDK.Features.Hardware.Actors;
using Ixdalin.SelreDor.SDK.Features.OperatingSystem;
using Ixdalin.SelreDor.SDK.Features.Operation.Actors;
using Ixdalin.SelreDor.SDK.Features.Software.Actors;
using Ixdalin.SelreDor.SDK.Features.Subscription.Actors;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.SelreDor.SDK.Configurations
{
    [ExcludeFromCodeCoverage(Justification = "Configuration from SDK")]
    public static class ActorRegistry
    {
        /// <summary>
        /// ActorOf runs before TryRegister, so the actor starts even if the registry already has an
        /// entry for that type. A second call on the same ActorSystem fails inside ActorOf, because
        /// the top-level name is already taken.
        /// </summary>
        public static IActorRegistry ConfigureActorRegistrySelreDorSDKSubscription(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
        {
            // API for SDK Subscription
            registry.TryRegister<SubscriberManager>(system.ActorOf(resolver.Props<SubscriberManager>(), $"{SubscriberManager.Name}"));

            // Returning the registry lets this call be chained with
            // ConfigureActorRegistrySelreDorSDKPeerToPeer.
            return registry;
        }

        /// <summary>
        /// resolver.Props builds each actor from the DI container, so the handlers from
        /// ConfigureServiceCollectionSelreDorSDK must already be registered.
        /// </summary>
        public static IActorRegistry ConfigureActorRegistrySelreDorSDKPeerToPeer(this IActorRegistry registry, ActorSystem system, IDependencyResolver resolver)
        {
            // API for Peer to Peer
            registry.TryRegister<OperatingSystemMapper>(system.ActorOf(resolver.Props<OperatingSystemMapper>(), $"{OperatingSystemMapper.Name}"));
            registry.TryRegister<DeviceOperationManager>(system.ActorOf(resolver.Props<DeviceOperationManager>(), $"{DeviceOperationManager.Name}"));
            registry.TryRegister<DeviceHardwareMapper>(system.ActorOf(resolver.Props<DeviceHardwareMapper>(), $"{DeviceHardwareMapper.Name}"));
            registry.TryRegister<DeviceNetworkInterfacesMapper>(system.ActorOf(resolver.Props<DeviceNetworkInterfacesMapper>(), $"{DeviceNetworkInterfacesMapper.Name}"));
            registry.TryRegister<InstallPackageManager>(system.ActorOf(resolver.Props<InstallPackageManager>(), $"{InstallPackageManager.Name}"));
            registry.TryRegister<PackagesInstalledMapper>(system.ActorOf(resolver.Props<PackagesInstalledMapper>(), $"{PackagesInstalledMapper.Name}"));
            return registry;
        }
    }
}
