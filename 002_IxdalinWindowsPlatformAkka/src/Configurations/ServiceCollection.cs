/*
 * Registers the Windows implementations of the info-service contracts used by the mapper actors,
 * plus the actor factory that Platform relies on.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.WindowsPlatform.Akka.Configurations;

/// <summary>
/// Callers built for other platforms get analyzer warnings when they reach this method.
/// </summary>
[SupportedOSPlatform("windows")]
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureServiceCollectionWindowsPlatform(
        this IServiceCollection services)
    {
        // A single factory instance is shared by all Platform requests. The four info services are
        // transient, so each resolution gets a new instance.
        services.AddSingleton<IActorFactory, ActorFactory>();
        services.AddTransient<IHardwareInfoService, WindowsHardwareInfoService>();
        services.AddTransient<INetworkInfoService, WindowsNetworkInfoService>();
        services.AddTransient<IOperationalSystemService, WindowsSystemInfoService>();
        services.AddTransient<ISoftwareService, WindowsSoftwareInfoService>();
        return services;
    }
}
