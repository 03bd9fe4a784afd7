/*
 * Registers the Windows implementations of the UI's service contracts in the dependency injection
 * container. The shared Windows platform registrations are applied first.
 */
using Ixdalin.WindowsPlatform.Akka.Configurations;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.About.Services;
using SelreDor.UI.Akka.Features.NetworkInterfaces.DTOs;
using SelreDor.UI.Akka.Services.Contract;
using SelreDor.UI.Akka.WindowsPlatform.Services;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Infrastructure;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.TimeSettings.Abstractions.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace SelreDor.UI.Akka.WindowsPlatform.Configurations;

[ExcludeFromCodeCoverage(Justification = "Wrapper extension classes don't need to be tested.")]
[SupportedOSPlatform("windows")]
public static class ServiceCollection
{
    public static void ConfigureServiceCollectionSelreDorUIAkkaWindowsPlatform(
        this IServiceCollection services)
    {
        // Runs before the registrations below. When a contract is registered more than once, a
        // single-service lookup resolves the last registration, so the lines after this one take
        // effect for any contract they share with it.
        services.ConfigureServiceCollectionWindowsPlatform();
        // A singleton, so one mapper is shared by every consumer, including the network settings
        // service that receives it in its constructor.
        services.AddSingleton<IOperationSystemMapper, WindowsMapper>();
        services.AddTransient<INetworkDriveService, WNetDriveMappingService>();
        services.AddTransient<ISelreDorVersionService, RegistrySelreDorVersionService>();
        // The drive visibility service and the operative system facade are singletons that live as
        // long as the container. The other services are transient and are created again on each
        // resolve.
        services.AddSingleton<IDriveVisibilityService, ShellDriveVisbilityService>();
        services.AddTransient<INetworkSettingsService, WmiNetworkSettingsService>();
        services.AddTransient<IHostNameService, WmiHostNameService>();
        services.AddTransient<IInternetConnectionService, InternetConnectionFacadeService>();
        services.AddTransient<ITimeSettingsService, WindowsTimeSettingsService>();
        services.AddSingleton<IOperativeSystemService, OperativeSystemFacadeService>();
    }
}
