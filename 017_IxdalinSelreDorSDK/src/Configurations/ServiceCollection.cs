/*
 * Registers the SelreDor peer-to-peer and subscription handlers as singletons. Every actor
 * resolved through DI therefore shares one instance of each.
 */
using Ixdalin.SelreDor.SDK.Services;
using Ixdalin.SelreDor.SDK.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.SelreDor.SDK.Configurations
{
    [ExcludeFromCodeCoverage(Justification = "Configuration from SDK")]
    public static class ServiceCollection
    {
        public static IServiceCollection ConfigureServiceCollectionSelreDorSDK(this IServiceCollection services, IConfiguration configuration)
        {
            // DeviceHardwareMapper and DeviceNetworkInterfacesMapper take this handler in their
            // constructors, so it must be registered before their Props are resolved.
            services.AddSingleton<ISelreDorPeerToPeerHandler, SelreDorPeerToPeerHandler>();
            services.AddSingleton<ISelreDorSubscriptionHandler, SelreDorSubscriptionHandler>();

            return services;
        }
    }
}
