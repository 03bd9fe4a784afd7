/*
 * Registers the network drive feature's services in the dependency injection container. It adds a
 * singleton file-based persistence service, the list and delete view models once per scope, a new
 * configure view model on every resolve, and options bound from configuration. The Windows
 * security manager services are added only on Windows or Linux.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;
using SelreDor.UI.NetworkFolders.Infrastructure;

using static SelreDor.Security.Akka.Windows.Configurations.ServiceCollection;

namespace SelreDor.UI.NetworkFolders.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    [SupportedOSPlatform("windows5.1.2600")]
    public static IServiceCollection ConfigureNetworkDrivesModule(
        this IServiceCollection services,
        IConfiguration configuration
    )
    {
        services.AddSingleton<IPersistenceService, FilePersistenceService>();

        services.AddScoped<INetworkDrivesListViewModel, NetworkDrivesListViewModel>();

        // Transient, unlike the scoped list and delete view models: each form that resolves it
        // gets its own instance.
        services.AddTransient<IConfigureNetworkDriveViewModel, ConfigureNetworkDriveViewModel>();

        services.AddScoped<IDeleteNetworkDriveViewModel, DeleteNetworkDriveViewModel>();

        // Keys missing from the section keep the constructor defaults, for example an empty
        // section gives Pooling 1 minute, MaxMappedFolders 5 and FirstDriveLetter 'F'.
        services.Configure<NetworkDrivesOptions>(
            configuration.GetSection(NetworkDrivesOptions.NAME)
        );

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            services.ConfigureServiceCollectionSecurityManagerWindows();

        return services;
    }
}
