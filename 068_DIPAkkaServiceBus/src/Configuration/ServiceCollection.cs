using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ServiceBus.Akka.Configuration;

namespace DIP.Akka.ServiceBus.Configuration;

/// <summary>
///     Used for configuring the ServiceCollection with the required services
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    ///     Configures the ServiceCollection with the required services
    /// </summary>
    /// <param name="services"> The ServiceCollection to configure </param>
    /// <param name="configuration"> The Configuration to use </param>
    /// <returns> The Configured ServiceCollection </returns>
    public static IServiceCollection ConfigureServiceCollectionDIPServiceBus(
        this IServiceCollection services, IConfiguration configuration)
    {
        // All message-bus services come from the ServiceBus library's extension; this method adds
        // nothing of its own and returns the same collection so calls can be chained.
        services.ConfigureServiceCollectionServiceBus(configuration);
        return services;
    }
}
