/*
 * Registers the Windows registry-backed persistence as the IDataPersistence implementation in the
 * dependency-injection container. Returns the same collection so setup calls can be chained.
 */
using Akka.Configuration.Hocon;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ServiceBus.Akka.Services.Contract;
using ServiceBus.Akka.WindowsPlatform.Services;
using System.Diagnostics.CodeAnalysis;

namespace ServiceBus.Akka.WindowsPlatform.Configuration
{    
    [ExcludeFromCodeCoverage]
    public static class ServiceCollection
    {
        public static IServiceCollection ConfigureServiceCollectionServiceBusWindowsPlatform(this IServiceCollection services, IConfiguration configuration)
        {
            // Transient means each resolution gets a new instance, which costs little because the
            // class has no fields and every call goes straight to the registry.
            services.AddTransient<IDataPersistence, WindowsDataPersistence>();

            return services;
        }
    }
}
