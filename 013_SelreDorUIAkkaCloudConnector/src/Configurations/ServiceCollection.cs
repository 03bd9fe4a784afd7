/*
 * Wires the cloud connector into dependency injection by running the library's Akka HTTP setup
 * with the given configuration, then binding ICloudProvider to CloudConnectorService.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.CloudConnector.Akka.Http.Configurations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Akka.CloudConnector.Services;
using SelreDor.UI.Domain.Contract;

namespace SelreDor.UI.Akka.CloudConnector.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static void ConfigureServiceCollectionSelreDorUIAkkaCloudConnectorAkka(
        this IServiceCollection services,
        IConfiguration configuration
    )
    {
        services.ConfigureServiceCollectionCloudConnectorAkkaHttp(configuration);
        // Transient, so each resolution creates a new service that holds only the actor reference
        // as state.
        services.AddTransient<ICloudProvider, CloudConnectorService>();
    }
}
