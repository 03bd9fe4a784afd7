/*
 * Adds the shared security-manager services, then binds the three Windows vault services that
 * WindowsStorageActor resolves on every message.
 */
using Microsoft.Extensions.DependencyInjection;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using SelreDor.Security.Akka.Configurations;
using VaultProviders;

namespace SelreDor.Security.Akka.Windows.Configurations;

public static class ServiceCollection
{
    [SupportedOSPlatform("windows5.1.2600")]
    public static IServiceCollection ConfigureServiceCollectionSecurityManagerWindows(this IServiceCollection services) =>
        services.ConfigureServiceCollectionSecurityManager()
            .AddSingleton<ICredentialManager, RegistryCredentialManager>()
            .AddSingleton<IEntropy, ProtectedDataEntropy>()
            .AddSingleton<IRSACryptoServiceProvider, RsaKeyVault>();
}
