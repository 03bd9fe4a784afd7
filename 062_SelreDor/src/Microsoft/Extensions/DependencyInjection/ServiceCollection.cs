using System.Diagnostics.CodeAnalysis;
using Ixdalin.RemotePortal.Akka.Http.Configurations;
using Microsoft.Extensions.Configuration;
using SelreDor.UI.Akka.RemotePortal.Services;
using SelreDor.UI.Domain.Contract;

// ReSharper disable once CheckNamespace
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// This class provides extension methods on the <see cref="IServiceCollection"/> interface
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// Registers services in the <see cref="IServiceCollection"/>
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/></param>
    /// <param name="configuration">The <see cref="IConfiguration"/></param>
    public static void ConfigureServiceCollectionSelreDorUIAkkaRemotePortal(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // RemotePortalDataService needs IRequiredActor of the mapper, so the actor registry must
        // have registered the mapper before this singleton is resolved.
        services.AddSingleton<ICloudData, RemotePortalDataService>();

        // The remote portal HTTP layer's services are added alongside, using the same
        // configuration.
        services.ConfigureServiceCollectionRemotePortalAkkaHttp(configuration);
    }
}
