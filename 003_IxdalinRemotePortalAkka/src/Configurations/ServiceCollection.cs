using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ixdalin.RemotePortal.Akka.Configurations;

/// <summary>
/// The consuming application calls this on its IServiceCollection at startup, alongside the actor
/// registry setup.
/// </summary>
[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// This method is used to configure the IServiceCollection for dependency injection.
    /// It is called by the consuming application to set up the necessary services.
    /// </summary>
    /// <param name="services">IServiceCollection value object</param>
    /// <param name="configuration">IConfiguration value object</param>
    public static void ConfigureServiceCollectionRemotePortalAkka(this IServiceCollection services, IConfiguration configuration)
    {
    }
}
