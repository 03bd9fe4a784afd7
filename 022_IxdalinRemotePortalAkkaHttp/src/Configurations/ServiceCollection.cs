/*
 * Binds RemotePortalHttpOptions from the configuration section named by
 * RemotePortalHttpOptions.Options. It registers the options validator and the actor factory as
 * singletons, then runs the base RemotePortal service setup with the same collection and
 * configuration.
 */
using Ixdalin.RemotePortal.Akka.Http.Services.Contract;
using Ixdalin.RemotePortal.Akka.Http.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Ixdalin.RemotePortal.Akka.Http.Configurations;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static void ConfigureServiceCollectionRemotePortalAkkaHttp(this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<RemotePortalHttpOptions>(configuration.GetSection(RemotePortalHttpOptions.Options));
        // Validation runs when the options value is first resolved, such as when the factory reads
        // options.Value, and a failure throws OptionsValidationException.
        services.AddSingleton<IValidateOptions<RemotePortalHttpOptions>, ValidateRemotePortalHttpOptions>();

        // Add own services...
        services.AddSingleton<IRemotePortalActorHttpFactory, RemotePortalActorHttpFactory>();

        // Add base configurations...
        Ixdalin.RemotePortal.Akka.Configurations.ServiceCollection.ConfigureServiceCollectionRemotePortalAkka(services, configuration);
    }
}
