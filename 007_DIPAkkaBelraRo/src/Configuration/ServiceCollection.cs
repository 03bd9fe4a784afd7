using Ixdalin.BelraRo.Akka.Configuration;
using Ixdalin.BelraRo.Akka.Ditto.Configuration;
using Ixdalin.BelraRo.Akka.MQTT.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace DIP.Akka.BelraRo.Configuration
{
    /// <summary>
    /// Extension methods for <see cref="IServiceCollection"/> to support DIP services.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        /// <summary>
        /// Adds BelraRo Ditto, BelraRo MQTT and BelraRo core services to the container.
        /// </summary>
        /// <param name="services">Service collection.</param>
        /// <param name="configuration">Application configuration.</param>
        /// <returns>Service collection.</returns>
        public static IServiceCollection ConfigureServiceCollectionDIPBelraRo(
            this IServiceCollection services,
            IConfiguration configuration)
        {
            // Ditto services are added without configuration; the MQTT and core services read
            // their settings from the configuration passed in.
            services.ConfigureServiceCollectionBelraRoDitto();
            services.ConfigureServiceCollectionBelraRoMqtt(configuration);
            services.ConfigureServiceCollectionBelraRo(configuration);
            // Returns the same collection so calls can be chained.
            return services;
        }
    }
}
