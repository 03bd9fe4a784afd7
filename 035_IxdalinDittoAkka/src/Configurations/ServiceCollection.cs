/*
 * Registers this library's services on a dependency-injection container: one IActorFactory shared
 * for the container's lifetime and a new DittoConverter for each resolution. Returns the same
 * collection so calls can be chained.
 */
using Ixdalin.Ditto.Akka.Services;
using Ixdalin.Ditto.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Ditto.Akka.Configurations
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        public static IServiceCollection ConfigureServiceCollectionDitto(this IServiceCollection services)
        {
            services.AddSingleton<IActorFactory,ActorFactory>();

            services.AddTransient<IDittoConverter,DittoConverter>();

            return services;
        }


    }
}
