/*
 * Binds and validates the Scoop options, and registers as scoped the Scoop actor factory, the
 * manifest service, the map and info services behind shared-domain interfaces, and the process
 * service.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Scoop.Akka;
using Scoop.Akka.Services;
using InstallationDomain.Akka.Services;
using SharedDomain.Services;

namespace Installation.Commander;

public static class ScoopConfiguration
{
    public static void AddScoopServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ScoopOptions>(configuration.GetSection(ScoopOptions.Options));
        services.AddSingleton<IValidateOptions<ScoopOptions>, ValidateScoopOptions>();

        services.AddScoped(typeof(IScoopActorFactory),
            typeof(ScoopActorFactory));

        // Registered as its own concrete type, so consumers must ask for ScoopManifestService
        // itself, not an interface.
        services.AddScoped(typeof(ScoopManifestService), typeof(ScoopManifestService));

        services.AddScoped(typeof(ICommandProviderService), typeof(ScoopMapService));

        services.AddScoped(typeof(IValidateProcessedInfo), typeof(ScoopInfoService));

        // This registration comes after the one in AddInstallationDomainServices, so a single
        // IProcessService resolution returns this one.
        services.AddScoped(typeof(IProcessService), typeof(ProcessService));
    }
}
