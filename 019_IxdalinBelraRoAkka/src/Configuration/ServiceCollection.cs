using System.Diagnostics.CodeAnalysis;
using Ixdalin.BelraRo.Akka.Configurations;
using Ixdalin.BelraRo.Akka.Services;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Ixdalin.BelraRo.Akka.Configuration;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionBelraRo(this IServiceCollection services,
        IConfiguration configuration)
    {
        // Binds the "BelraRo" section. The options are only read when first resolved.
        services.Configure<BelraRoOptions>(configuration.GetSection(BelraRoOptions.Options));

        // Registered as IValidateOptions, so ValidateBelraRoOptions runs when the options are
        // first resolved, and a failure surfaces there.
        services.AddSingleton<IValidateOptions<BelraRoOptions>, ValidateBelraRoOptions>();
        // One shared factory for the whole application.
        services.AddSingleton<IActorFactory, ActorFactory>();

        return services;
    }
}
