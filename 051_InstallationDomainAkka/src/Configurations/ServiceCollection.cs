/*
 * Registers the installation domain's services in the DI container and returns the same collection
 * for chaining. The components, metadata and installation options are each bound from their own
 * configuration section and paired with a singleton validator. The remaining registrations add the
 * handlers and actor factories, file and directory wrappers, and the process service, then the
 * downloader library's services.
 */
using InstallationDomain.Akka.Features.Installation.Configurations;
using InstallationDomain.Akka.Features.Installation.Services;
using InstallationDomain.Akka.Features.Installation.Services.Contract;
using SelreDor.Downloader.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Services;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Features.Hashing.Services;
using InstallationDomain.Akka.Features.Hashing.Services.Contract;
using System.IO.Abstractions;
using InstallationDomain.Akka.Features.SoftwareComponents.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.Services;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;

namespace InstallationDomain.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    ///     This method is used to set up the services in the Dependency Injection (DI) container.
    /// </summary>
    /// <param name="services">An instance of IServiceCollection which represents the container of registered services.</param>
    /// <param name="configuration">An instance of IConfiguration containing application settings.</param>
    /// <returns>IServiceCollection with the configured services.</returns>
    public static IServiceCollection ConfigureServiceCollectionInstallationDomain(this IServiceCollection services,
        IConfiguration configuration
    )
    {
        // The section name comes from ComponentsOptions.Options. The IValidateOptions registration
        // on the next line runs when the options value is first requested, and a failed check
        // surfaces as an OptionsValidationException at that point.
        services.Configure<ComponentsOptions>(configuration.GetSection(ComponentsOptions.Options));
        services.AddSingleton<IValidateOptions<ComponentsOptions>, ValidateComponentsOptions>();
        services.AddSingleton<IComponentsInstalledHandler, ComponentsInstalledHandler>();
        services.Configure<MetadataOptions>(configuration.GetSection(MetadataOptions.Options));
        services.AddSingleton<IValidateOptions<MetadataOptions>, ValidateMetadataOptions>();
        services.AddSingleton<IMetadataActorFactory, MetadataActorFactory>();
        services.AddSingleton<ICompressedFileFactory, CompressedFileFactory>();
        // Transient, so each resolution builds a new FileSystem and hands out its File wrapper.
        // Consumers depend on IFile rather than the static System.IO.File.
        services.AddTransient<IFile>(_ => new global::System.IO.Abstractions.FileSystem().File);
        services.AddTransient<IDirectory>(_ => new global::System.IO.Abstractions.FileSystem().Directory);
        services.Configure<InstallationOptions>(configuration.GetSection(InstallationOptions.Options));
        services.AddSingleton<IValidateOptions<InstallationOptions>, ValidateInstallationOptions>();
        // These two services are scoped: one instance per DI scope, unlike the singleton factories
        // around them.
        services.AddScoped<IInstallationActorFactory, InstallationActorFactory>();
        services.AddScoped<IProcessService, ProcessService>();
        services.AddSingleton<IActorFactory, DependencyResolverActorFactory>();
        // The downloader registrations come last. In Microsoft DI, when the same service type is
        // registered more than once, single resolution returns the last registration, so this
        // order decides the result if any types overlap.
        services.ConfigureDownloaderServices();
        return services;
    }
}
