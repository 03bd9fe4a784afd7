/*
 * Registers the HTTP cloud connector's services. It binds the CloudConnectorHttp configuration
 * section to CloudConnectorHttpOptions and adds the validator that checks those options when they
 * are first read. It then registers the actor factory as a singleton and runs the base cloud
 * connector registration with the same configuration.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.CloudConnector.Akka.Configurations;
using Ixdalin.CloudConnector.Akka.Http.Services;
using Ixdalin.CloudConnector.Akka.Http.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixdalin.CloudConnector.Akka.Http.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{

    /// <summary>
    /// Registry all services.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="configuration"></param>
    public static void ConfigureServiceCollectionCloudConnectorAkkaHttp(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<CloudConnectorHttpOptions>(configuration.GetSection(CloudConnectorHttpOptions.Options));
        services.AddSingleton<IValidateOptions<CloudConnectorHttpOptions>, ValidateCloudConnectorHttpOptions>();

        services.AddSingleton<ICloudConnectorActorHttpFactory, CloudConnectorActorHttpFactory>();

        services.ConfigureServiceCollectionCloudConnectorAkka(configuration);
    }
}
