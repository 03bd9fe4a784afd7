/*
 * Adds this domain's service bus setup to the dependency container by handing the configuration to
 * the shared service bus registration.
 */
namespace InstallationDomain.Akka.ServiceBus.Configuration;

using System.Diagnostics.CodeAnalysis;
using global::ServiceBus.Akka.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionInstallationDomainServiceBus(this IServiceCollection services, IConfiguration configuration)
    {
        services.ConfigureServiceCollectionServiceBus(configuration);

        // Returning the same collection lets startup code chain further registrations.
        return services;
    }
}
