/*
 * Registers the Windows services in a dependency-injection container: first the shared Windows
 * platform services, then WindowsProcessor as the operating-system processor.
 */
using DIP.Akka.Services.Contract;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace DIP.Akka.WindowsPlatform.Configuration;

[ExcludeFromCodeCoverage]
[SupportedOSPlatform("windows")]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionDIPWindowsPlatform(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        Ixdalin.WindowsPlatform.Akka.Configurations.ServiceCollection.ConfigureServiceCollectionWindowsPlatform(services);

        // Transient, so each resolution builds a new WindowsProcessor bound to the required
        // Platform actor reference.
        services.AddTransient<IOperationSystemProcessor, WindowsProcessor>();
        return services;
    }
}
