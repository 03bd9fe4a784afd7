/*
 * Registers the services the HTTP cloud connector needs: the base cloud connector services,
 * options bound from the CloudConnectorHttp section with their validator, the actor factory as a
 * singleton, and the HTTP actor services.
 */
using CloudConnector.Akka.Http.Services;
using CloudConnector.Akka.Http.Services.Contract;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ixdalin.Http.Akka.Configurations;
using CloudConnector.Akka.Configurations;

namespace CloudConnector.Akka.Http.Configurations
{
    public static class ServiceConfiguration
    {
        public static void AddCloudConnectorAkkaHttpServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddCloudConnectorAkkaServices(configuration);

            services.Configure<CloudConnectorHttpOptions>(configuration.GetSection(CloudConnectorHttpOptions.Options));
            // Options validation runs when the options value is first read, which happens in
            // CloudConnectorActorHttpFactory's constructor. A missing Url therefore surfaces when
            // the factory is first resolved.
            services.AddSingleton<IValidateOptions<CloudConnectorHttpOptions>, ValidateCloudConnectorHttpOptions>();

            services.AddSingleton(typeof(ICloudConnectorActorHttpFactory), typeof(CloudConnectorActorHttpFactory));

            services.AddHttpAkkaServices();
        }
    }
}
