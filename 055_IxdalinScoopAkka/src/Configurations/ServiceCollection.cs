/*
 * Registers the Scoop options and services in the dependency container. Options are bound from the
 * configuration section named by ScoopOptions.Options and checked by a validator, and the manifest
 * handler, manifest repository, actor factory and processed-info mapper are each added as a
 * singleton behind its interface.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Scoop.Akka.Features.Apps.Services;
using Ixdalin.Scoop.Akka.Features.Apps.Services.Contract;
using Ixdalin.Scoop.Akka.Features.Manifest;
using Ixdalin.Scoop.Akka.Features.Manifest.Configurations;
using Ixdalin.Scoop.Akka.Features.Manifest.Services;
using Ixdalin.Scoop.Akka.Features.Manifest.Services.Contract;
using Ixdalin.Scoop.Akka.Services;
using Ixdalin.Scoop.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Ixdalin.Scoop.Akka.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionScoop(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<ScoopOptions>(configuration.GetSection(ScoopOptions.Options));
        // The options system runs this validator when the options value is first read, so invalid
        // settings fail at that point and not during registration.
        services.AddSingleton<IValidateOptions<ScoopOptions>, ValidateScoopOptions>();
        services.AddSingleton<IManifestHandler<ScoopManifestStatus>, ScoopManifestHandler>();
        services.AddSingleton<IManifestsRepository, ScoopManifestBucket>();
        services.AddSingleton<IScoopActorFactory, ScoopActorFactory>();
        // As singletons, these instances are shared by every actor that the resolver builds.
        services.AddSingleton<IMapProcessedInfo, ScoopInfoMapper>();
            
        return services;
    }
}
