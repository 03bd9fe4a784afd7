/*
 * Builds and starts a generic host with the security services and an actor system named Security,
 * whose registry is filled by the Windows security setup. Tests get the started host back and
 * later stop and dispose it here.
 */
using System.IO.Abstractions;
using Akka.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Windows.Configurations;

namespace Security.Tests;

/// <summary>
/// The UI's security part in a host: services as 071 and 057 register them (FileSystem.File,
/// ConfigureServiceCollectionSecurityManagerWindows), actors as 057 registers them (ConfigureActorRegistrySecurityWindows).
/// </summary>
internal static class SecurityHost
{
    public static async Task<IHost> StartAsync(Action<IServiceCollection>? replace = null)
    {
        var host = Host.CreateDefaultBuilder()
            .ConfigureServices(services =>
            {
                services.AddTransient((_) => new FileSystem().File);
                services.ConfigureServiceCollectionSecurityManagerWindows();
                // Runs after the standard registrations so a test can add its own implementations;
                // the default container resolves the last registration of a service type.
                replace?.Invoke(services);
                services.AddAkka("Security", builder => builder
                    .WithActors((system, registry, resolver) => registry.ConfigureActorRegistrySecurityWindows(system, resolver)));
            })
            .Build();
        await host.StartAsync();
        return host;
    }

    public static async Task StopAsync(IHost host)
    {
        await host.StopAsync();
        // Disposed only after stopping, so hosted services shut down before the service provider
        // is released.
        host.Dispose();
    }
}
