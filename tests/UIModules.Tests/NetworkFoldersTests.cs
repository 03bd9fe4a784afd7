using System.IO.Abstractions;
using Akka.Actor;
using Akka.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.Security.Akka.Windows.Configurations;
using SelreDor.Security.Akka.Windows.Features.Vault.Services.Contracts;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;
using SelreDor.UI.Resources;
using Security.Tests;

namespace UIModules.Tests;

/// <summary>
/// The network-folders module (057) as Startup registers it (ConfigureNetworkDrivesModule, its Akka registry, 039's
/// services, the IFile 071 gives), with the Windows vault registered as 057 registers it and its two Windows-only
/// services replaced by the security tests' doubles. The folder is stored as the configurator stores it once mapped
/// (tests/UI.Tests maps one through the add screen).
/// </summary>
public sealed class NetworkFoldersTests : IDisposable
{
    // FilePersistenceService's fixed Windows path, which names a file in the working directory here.
    private const string FILE_NAME = @"C:\ProgramData\Ixdalin\SelreDorService\NetworkFolders.json";
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    private readonly Credentials _credentials = new();
    private readonly KeyContainers _keys = new();

    public NetworkFoldersTests()
    {
        WindowsHost.Start();
        File.Delete(FILE_NAME);
    }

    public void Dispose() => File.Delete(FILE_NAME);

    private async Task<IHost> StartUiAsync()
    {
        var ui = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                foreach (var x in WindowsHost.UiServices((s, c) => s.ConfigureNetworkDrivesModule(c))) services.Add(x);
                services.AddTransient(_ => new FileSystem().File);
                services.AddSingleton<ICredentialManager>(_credentials);
                services.AddSingleton<IRSACryptoServiceProvider>(_keys);
                services.AddAkka("SystemManagementUI", (builder, _) => builder.WithActors((system, registry, resolver) =>
                    AkkaRegistry.ConfigureNetworkDrivesAkkaRegistry(registry, system, resolver)));
            })
            .Build();
        await ui.StartAsync();
        return ui;
    }

    [Fact]
    public async Task A_stored_folder_is_kept_at_start_listed_with_its_status_and_deleted_with_its_secret()
    {
        var id = Guid.NewGuid();
        using (var first = await StartUiAsync())
        {
            // What NetworkDriveConfiguratorActor stores once WNetAddConnection2 has mapped \\server\share to F:.
            var persistence = first.Services.GetRequiredService<IPersistenceService>();
            await persistence.SaveNetworkDrivesAsync([new NetworkDriveDto(id, @"\\server\share", "operator", "F")]);
            var vault = first.Services.GetRequiredService<IRequiredActor<ISecurityManager>>().ActorRef;
            Assert.True((await vault.Ask<SecretStoredEvent>(new StoreSecretCommand(id.ToString(), "operator", "secret"), Wait)).Success);
            await first.StopAsync();
        }

        using var ui = await StartUiAsync();
        using var scope = ui.Services.CreateScope();
        var list = scope.ServiceProvider.GetRequiredService<INetworkDrivesListViewModel>();
        list.Init();
        NetworkDriveViewModel? listed = null;
        await Until(() => (listed = list.NetworkDrives?.SingleOrDefault()) is { } x && x.StatusMessage != NetworkFoldersResource.LIST_STATUS_UNDEFINED);

        // The unmap at start (F: to Z:) cleared the stored letter: the folder is kept for its secret and shown down,
        // not available, until the list's remap maps it again.
        Assert.Equal(@"\\server\share", listed!.Path);
        Assert.Equal("operator", listed.Username);
        Assert.Null(listed.DriveLetter);
        Assert.Equal(NetworkFoldersResource.LIST_STATUS_UNAVAIBLE, listed.StatusMessage);

        var delete = scope.ServiceProvider.GetRequiredService<IDeleteNetworkDriveViewModel>();
        delete.RemoveNetworkDrive(id);
        await Until(() => list.NetworkDrives is { Length: 0 });

        Assert.Empty(await ui.Services.GetRequiredService<IPersistenceService>().GetNetworkDrivesAsync());
        var vaultAfter = ui.Services.GetRequiredService<IRequiredActor<ISecurityManager>>().ActorRef;
        Assert.False((await vaultAfter.Ask<SecretRetrievedEvent>(new RetreiveSecretCommand(id.ToString()), Wait)).Success);
        await ui.StopAsync();
    }

    private static async Task Until(Func<bool> done)
    {
        var deadline = DateTime.UtcNow + Wait;
        while (!done() && DateTime.UtcNow < deadline) await Task.Delay(200);
        Assert.True(done());
    }
}
