/*
 * Adds this domain's services to the container: the shared Scoop services are registered from
 * configuration first, then ManifestMapper is bound as the scoped IMetadataMapper, so each scope
 * gets its own mapper, and the collection is returned for chaining.
 */
namespace InstallationDomain.Akka.Scoop.Configuration;

using System.Diagnostics.CodeAnalysis;

using Ixdalin.Scoop.Akka.Configurations;

using InstallationDomain.Akka.Scoop.Services;
using InstallationDomain.Akka.Services.Contract;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Services Configurations
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// Actor System Register
    /// </summary>
    public static IServiceCollection ConfigureServiceCollectionInstallationDomainScoop(this IServiceCollection services, IConfiguration configuration)
    {
        services.ConfigureServiceCollectionScoop(configuration);
        services.AddScoped<IMetadataMapper, ManifestMapper>();

        return services;
    }
}
