/*
 * Binds CloudConnectorOptions to the "CloudConnector" configuration section and registers the
 * validator for it, so an invalid configuration fails when the options are resolved.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixdalin.CloudConnector.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static void ConfigureServiceCollectionCloudConnectorAkka(this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<CloudConnectorOptions>(configuration
            .GetSection(CloudConnectorOptions.Options));
        // Options validation applies every IValidateOptions registered for this type, and the
        // validator keeps no state between calls.
        services.AddSingleton<IValidateOptions<CloudConnectorOptions>, ValidateCloudConnectorOptions>();
    }
}
