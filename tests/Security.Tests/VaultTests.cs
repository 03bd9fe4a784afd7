using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;

namespace Security.Tests;

/// <summary>
/// A secret stored, read back and removed through the security manager (012) and 028's Windows storage actor, as
/// 057's network-drive actors ask for it. The key names come from 028's ProtectedDataEntropy (DPAPI, the stand-in
/// off Windows, with its key file in a folder of this test). Off Windows the CAPI key containers and the locked
/// registry stores are not there: those two services are the test doubles beside this file.
/// </summary>
public class VaultTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private readonly string _keyFolder = Path.Combine(Path.GetTempPath(), $"vault-{Guid.NewGuid():N}");

    private IHost Host { get; set; } = null!;

    private IActorRef SecurityManager => Host.Services.GetRequiredService<Akka.Hosting.ActorRegistry>().Get<ISecurityManager>();

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("DATAPROTECTION_KEY_DIR", _keyFolder);
        Host = await SecurityHost.StartAsync(services =>
        {
            if (OperatingSystem.IsWindows())
                return;
            services.AddSingleton<ICredentialManager, Credentials>();
            services.AddSingleton<IRSACryptoServiceProvider, KeyContainers>();
        });
    }

    public async Task DisposeAsync()
    {
        await SecurityHost.StopAsync(Host);
        if (Directory.Exists(_keyFolder))
            Directory.Delete(_keyFolder, true);
    }

    [Fact]
    public async Task A_secret_is_stored_read_back_and_removed()
    {
        var application = Guid.NewGuid().ToString();

        var store = new StoreSecretCommand(application, "operator", "s3cret-pässword");
        var stored = await SecurityManager.Ask<SecretStoredEvent>(store, Timeout);
        Assert.Equal((store.CorrelationId, true), (stored.CorrelationId, stored.Success));

        var retrieved = await SecurityManager.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(application), Timeout);
        Assert.True(retrieved.Success, retrieved.Message);
        Assert.Equal("s3cret-pässword", retrieved.Secret);

        var removed = await SecurityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(application), Timeout);
        Assert.True(removed.Success, removed.Message);

        var gone = await SecurityManager.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(application), Timeout);
        Assert.False(gone.Success);
        Assert.Equal(string.Empty, gone.Secret);
    }

    [Fact]
    public async Task A_stored_secret_is_not_overwritten()
    {
        var application = Guid.NewGuid().ToString();
        await SecurityManager.Ask<SecretStoredEvent>(new StoreSecretCommand(application, "operator", "first"), Timeout);

        var again = await SecurityManager.Ask<SecretStoredEvent>(new StoreSecretCommand(application, "operator", "second"), Timeout);
        Assert.False(again.Success);
        Assert.Equal("Credential already exists", again.Message);

        var retrieved = await SecurityManager.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(application), Timeout);
        Assert.Equal("first", retrieved.Secret);
    }
}
