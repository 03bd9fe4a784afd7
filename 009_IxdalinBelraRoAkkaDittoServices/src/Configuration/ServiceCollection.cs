using System.Diagnostics.CodeAnalysis;
using Ixdalin.BelraRo.Akka.Ditto.Services;
using Ixdalin.BelraRo.Akka.Services.Contracts;
using Ixdalin.Ditto.Akka.Configurations;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.BelraRo.Akka.Ditto.Configuration;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// Adds the Ditto services and the digital twin mapper that the BelraRo managers use.
    /// </summary>
    public static IServiceCollection ConfigureServiceCollectionBelraRoDitto(this IServiceCollection services)
    {
        services.ConfigureServiceCollectionDitto();

        services.AddSingleton<IDigitalTwinMapper, DittoMapper>();

        return services;
    }
}
