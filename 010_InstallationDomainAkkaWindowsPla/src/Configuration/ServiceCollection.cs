/*
 * Registers the installation domain's Windows services. It first adds the shared Windows platform
 * services, then binds the operating-system mapper and data persistence contracts to their Windows
 * implementations, and returns the same collection so calls can chain.
 */
using Ixdalin.WindowsPlatform.Akka.Configurations;
using InstallationDomain.Akka.Features.SoftwareComponents.Services.Contract;
using InstallationDomain.Akka.WindowsPlatform.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace InstallationDomain.Akka.WindowsPlatform.Configuration
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        [SupportedOSPlatform("windows")]
        public static IServiceCollection ConfigureServiceCollectionInstallationDomainWindowsPlatform(this IServiceCollection services)
        {
            services.ConfigureServiceCollectionWindowsPlatform();

            services.AddTransient<IOperationSystemMapper, WindowsMapper>();
            // Transient registrations give every resolution a new instance, so neither
            // implementation holds state across injections.
            services.AddTransient<InstallationDomain.Akka.Services.Contract.IDataPersistance, WindowsDataPersistence>();

            return services;
        }
    }
}
