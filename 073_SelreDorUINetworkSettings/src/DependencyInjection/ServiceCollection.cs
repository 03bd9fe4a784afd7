/*
 * Registers the network settings view model as transient, so each resolve creates a new instance,
 * and binds NetworkSettingsOptions to the "NetworkSettings" configuration section; the same
 * collection is returned so calls can be chained.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.NetworkSettings.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace SelreDor.UI.NetworkSettings.DependencyInjection
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        public static IServiceCollection ConfigureNetworkSettingsModule(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddTransient<INetworkSettingsViewModel, NetworkSettingsViewModel>();
            services.Configure<NetworkSettingsOptions>(configuration.GetSection("NetworkSettings"));

            return services;
        }
    }
}
