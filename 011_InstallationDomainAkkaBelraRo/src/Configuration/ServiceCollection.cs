using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace InstallationDomain.Akka.BelraRo.Configuration;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// Adds the Ditto and MQTT client services, then the BelraRo services; only the Ditto
    /// registration is made without the configuration.
    /// </summary>
    public static IServiceCollection ConfigureServiceCollectionInstallationDomainBelraRo(this IServiceCollection services, IConfiguration configuration)
    {
        Ixdalin.BelraRo.Akka.Ditto.Configuration.ServiceCollection.ConfigureServiceCollectionBelraRoDitto(services);
        Ixdalin.BelraRo.Akka.MQTT.Configuration.ServiceCollection.ConfigureServiceCollectionBelraRoMqtt(services, configuration);
        Ixdalin.BelraRo.Akka.Configuration.ServiceCollection.ConfigureServiceCollectionBelraRo(services, configuration);

        return services;
    }
}
