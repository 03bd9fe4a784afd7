/*
 * Registers the Windows platform actor factory and the Windows implementations of the hardware,
 * network, operating-system and software information services, all as scoped. Unlike the other
 * extensions, it takes no configuration and binds no options.
 */
using Ixdalin.WindowsPlatform.Akka;
using Ixdalin.WindowsPlatform.Akka.Services;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using Microsoft.Extensions.DependencyInjection;

namespace Installation.Commander;

public static class WindowsPlatformConfiguration
{
    public static void AddWindowsPlatformServices(this IServiceCollection services)
    {
        services.AddScoped(typeof(IWindowsPlatformActorFactory),
            typeof(WindowsPlatformActorFactory));

        // Micro Services
        services.AddScoped(typeof(IHardwareInfoService),
            typeof(WindowsHardwareInfoService));
        services.AddScoped(typeof(INetworkInfoService),
            typeof(WindowsNetworkInfoService));
        services.AddScoped(typeof(IOperationalSystemService),
            typeof(WindowsSystemInfoService));
        services.AddScoped(typeof(ISoftwareService),
            typeof(WindowsSoftwareInfoService));
    }
}
