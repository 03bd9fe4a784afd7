using Akka.Actor;
using Akka.DependencyInjection;
using HealthMonitor.Akka.Actors;
using HealthMonitor.Akka.BelraRo;
using HealthMonitor.Akka.BelraRo.Services;
using HealthMonitor.Akka.BelraRo.Services.Contract;
using HealthMonitor.Akka.Configurations;
using HealthMonitor.Akka.SuperDoctor.Actors;
using HealthMonitor.Akka.SuperDoctor.Services;
using HealthMonitor.Akka.SuperDoctor.Services.Contract;
using HealthMonitor.Akka.WindowsPlataform.Actors;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using SuperDoctor.Akka.Actors;
using SuperDoctor.Akka.Configurations;
using SuperDoctor.Akka.Services;
using SuperDoctor.Akka.Services.Contract;

namespace HealthMonitor.Service;

/// <summary>
/// The health monitor's actors: the metrics and heartbeat pollers, the operating-system provider (uptime from the
/// Installation Commander's "PlatformInfo", on another node), the hardware monitor's provider with its log reader, and
/// the bridge that hands health to the cloud side (BelraRo).
/// </summary>
public static class HealthMonitorActors
{
    private const string PLATFORMINFOPATH = "PlatformInfoPath";

    /// <summary>
    /// The options the actors read ("HealthMonitor", "SuperDoctor", both validated at start) and the services they take.
    /// </summary>
    public static IServiceCollection AddHealthMonitorServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddOptions<HealthMonitorOptions>().Bind(configuration.GetSection(HealthMonitorOptions.Options)).ValidateOnStart();
        services.AddSingleton<IValidateOptions<HealthMonitorOptions>, ValidateHealthMonitorOptions>();
        services.AddOptions<SuperDoctorOptions>().Bind(configuration.GetSection(SuperDoctorOptions.Options)).ValidateOnStart();
        services.AddSingleton<IValidateOptions<SuperDoctorOptions>, ValidateSuperDoctorOptions>();
        services.AddSingleton<ILogFileService, LogFileService>();
        services.AddSingleton<ISuperDoctorActorFactory, SuperDoctorActorFactory>();
        services.AddSingleton<IHealthMonitorSuperDoctorMap, HealthMonitorSuperDoctorMap>();
        services.AddSingleton<IBelraRoHealthMonitorMap, BelraRoHealthMonitorMap>();
        return services;
    }

    public static void Create(ActorSystem system, IConfiguration configuration)
    {
        var resolver = DependencyResolver.For(system);
        system.ActorOf(resolver.Props<HealthMonitorMetricsActor>(), HealthMonitorMetricsActor.Name);
        system.ActorOf(resolver.Props<HealthMonitorProvidersActor>(), HealthMonitorProvidersActor.Name);
        system.ActorOf(resolver.Props<SuperDoctorHealthMonitorMapActor>(), SuperDoctorHealthMonitorMapActor.Name);
        system.ActorOf(resolver.Props<ClusterSuperDoctorActor>(), ClusterSuperDoctorActor.Name);
        system.ActorOf(resolver.Props<BelraRoHealthMonitorMapActor>(), BelraRoHealthMonitorMapActor.Name);

        var platformInfoPath = configuration[PLATFORMINFOPATH];
        if (string.IsNullOrWhiteSpace(platformInfoPath))
            throw new ArgumentNullException($"Missing {PLATFORMINFOPATH} in configuration file.");
        system.ActorOf(WindowsPlatformHealthMonitorActor.CreateProps(system.ActorSelection(platformInfoPath)),
            WindowsPlatformHealthMonitorActor.Name);
    }
}
