/*
 * Binds CloudConnectorOptions to the "CloudConnector" configuration section and registers its
 * validator. The validator then runs when the options value is first resolved, such as when the
 * actor reads IOptions.Value.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace CloudConnector.Akka.Configurations;

public static class ServiceConfiguration
{
    public static void AddCloudConnectorAkkaServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<CloudConnectorOptions>(configuration.GetSection(CloudConnectorOptions.Options));
        services.AddSingleton<IValidateOptions<CloudConnectorOptions>, ValidateCloudConnectorOptions>();
    }
}
