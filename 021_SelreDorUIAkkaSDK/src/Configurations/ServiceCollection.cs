using System.Diagnostics.CodeAnalysis;

using Ixdalin.SelreDor.SDK.Configurations;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Akka.Features.SoftwarePackages.Services.Contract;
using SelreDor.UI.Akka.SDK.Services;
using SelreDor.UI.Domain.Contract;

namespace SelreDor.UI.Akka.SDK.Configurations;

/// <summary>
/// Extension methods for configuring the Software Management UI Akka SDK service collection.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// Extension method for configuring the Software Management UI Akka SDK service collection.
    /// </summary>
    /// <param name="services">IServiceCollection to configure.</param>
    /// <param name="configuration">IConfiguration to use.</param>
    /// <returns>IServiceCollection.</returns>
    public static IServiceCollection ConfigureServiceCollectionSelreDorUIAkkaSDK(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Base SDK services are registered first because the services below are added on top of
        // them.
        services.ConfigureServiceCollectionSelreDorSDK(configuration);

        // A singleton is needed so that DIPModelMapper's cached model name is shared. A shorter
        // lifetime would query the hardware again for each new instance.
        services.AddSingleton<IDIPModelMapper, DIPModelMapper>();
        // Transient, so each resolve builds a new provider. It holds only registry references, so
        // there is no state to share.
        services.AddTransient<ISoftwareProvider, SoftwareProvider>();

        return services;
    }
}
