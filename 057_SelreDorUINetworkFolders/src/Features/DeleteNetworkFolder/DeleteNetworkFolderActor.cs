/*
 * Removes network folders for the UI. A RemoveNetworkFolder message unmaps the stored folder's
 * drive, rewrites the saved folder list, deletes the folder's secret through the security manager
 * and then publishes NetworkFolderRemoved on the bus. A TryUnmapNetworkFolders message unmaps a
 * set of drive letters and replies to its sender.
 */
using Akka.Actor;
using Akka.Hosting;

using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed class DeleteNetworkFolderActor : ReceiveActor
{
    private readonly INetworkDriveService _networkDriveService;
    private readonly IPersistenceService _persistence;
    private readonly IComponentBus _bus;
    private readonly IActorRef _securityManager;

    public DeleteNetworkFolderActor(
        INetworkDriveService networkDriveService,
        IPersistenceService persistence,
        IComponentBus bus,
        IRequiredActor<ISecurityManager> securityManager)
    {
        _networkDriveService = networkDriveService;
        _persistence = persistence;
        _bus = bus;
        _securityManager = securityManager.ActorRef;

        ReceiveAsync<RemoveNetworkFolder>(Handle);
        ReceiveAsync<TryUnmapNetworkFolders>(Handle);
    }

    /// <summary>
    /// This runs when a handler throws and the actor restarts. It still sends the completion signal
    /// for the failed message, so the view model leaves its loading state and whoever asked with
    /// TryUnmapNetworkFolders still gets a reply.
    /// </summary>
    public override void AroundPreRestart(Exception cause, object message)
    {
        if (message is RemoveNetworkFolder)
            _bus.Publish(NetworkFolderRemoved.Instance);
        else if (message is TryUnmapNetworkFolders)
            Sender.Tell(NetworkFoldersUnmapped.Instance);
    }

    private async Task Handle(RemoveNetworkFolder msg)
    {
        var networkDrives = await _persistence.GetNetworkFoldersAsync();
        // SingleOrDefault throws if two stored folders share the id, which leads to the restart
        // path above. With no match, the unmap is skipped but the list is still saved and the
        // secret removed.
        var networkDrive = networkDrives.SingleOrDefault(x => x.Id.Equals(msg.Id));

        if (networkDrive is not null)
        {
            await _networkDriveService.RemoveAsync(
                new DriveLetter(networkDrive.DriveLetter),
                msg.CancellationToken);

            networkDrives.Remove(networkDrive);
        }

        await Task.WhenAll(
            _persistence.SaveNetworkFoldersAsync(networkDrives),
            _securityManager.Ask<SecretRemovedEvent>(new RemoveSecretCommand(msg.Id.ToString())));

        _bus.Publish(NetworkFolderRemoved.Instance);
    }

    private async Task Handle(TryUnmapNetworkFolders msg)
    {
        // All unmaps share one 30-second timeout. An empty array finishes at once and the reply
        // goes out straight away.
        using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        
        await Task.WhenAll(msg.DriveLetters.Select(driveLetter
            => _networkDriveService.RemoveAsync(driveLetter, cancellationTokenSource.Token)));

        Sender.Tell(NetworkFoldersUnmapped.Instance);
    }
}
