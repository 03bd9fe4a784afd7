/*
 * Removes configured network drives and unmaps drive letters in response to two actor messages.
 * For a RemoveNetworkDrive, it deletes one stored drive by id. If the drive has a letter, it
 * unmaps and re-shows that letter and reports the letter as lost on the actor-system event stream.
 * It then saves the shortened list, asks the security manager to drop the secret keyed by the id,
 * and publishes NetworkDriveRemoved on the component bus. For a TryUnmapNetworkDrives, it unmaps a
 * batch of letters, re-shows all drives and replies to its sender.
 */
using System.IO.Abstractions;
using Akka.Actor;
using Akka.Event;
using Akka.Hosting;
using SelreDor.UI.Akka.Features.DrivesScanning.Actors;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.Security.Akka.Actors.Contracts;
using SelreDor.UI.NetworkFolders.Infrastructure;
using SelreDor.Security.Akka.Features.Vault.Actors;
using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

internal sealed class DeleteNetworkDriveActor : ReceiveActor
{
    private readonly INetworkDriveService _networkDriveService;
    private readonly IPersistenceService _persistence;
    private readonly IComponentBus _bus;
    private readonly IDriveVisibilityService _driveVisibilityService;
    private readonly IActorRef _securityManager;
    private readonly EventStream _eventStream;

    public DeleteNetworkDriveActor(
        INetworkDriveService networkDriveService,
        IPersistenceService persistence,
        IComponentBus bus,
        IRequiredActor<ISecurityManager> securityManager,
        IDriveVisibilityService driveVisibilityService)
    {
        _networkDriveService = networkDriveService;
        _persistence = persistence;
        _bus = bus;
        _driveVisibilityService = driveVisibilityService;
        _securityManager = securityManager.ActorRef;
        _eventStream = Context.System.EventStream;

        ReceiveAsync<RemoveNetworkDrive>(Handle);
        ReceiveAsync<TryUnmapNetworkDrives>(Handle);
    }

    /// <summary>
    /// Runs when a handler throws and the actor restarts, so bus listeners and a waiting asker
    /// still get the notice or reply they would have had on success.
    /// </summary>
    public override void AroundPreRestart(Exception? cause, object? message)
    {
        if (message is RemoveNetworkDrive)
        {
            _bus.Publish(NetworkDriveRemoved.Instance);
            return;
        }

        if (message is TryUnmapNetworkDrives)
        {
            Sender.Tell(NetworkDrivesUnmapped.Instance);
        }
    }

    private async Task Handle(RemoveNetworkDrive msg)
    {
        var networkDrives = await _persistence.GetNetworkDrivesAsync();
        // SingleOrDefault throws if two stored drives share the id, and that failure ends in the
        // restart hook above.
        var networkDrive = networkDrives.SingleOrDefault(x => x.Id.Equals(msg.Id));

        if (networkDrive is not null)
        {
            if (string.IsNullOrWhiteSpace(networkDrive.DriveLetter) is false)
            {
                var driveLetter = new DriveLetter(networkDrive.DriveLetter);
                await Task.WhenAll(
                    _networkDriveService.RemoveAsync(driveLetter, msg.CancellationToken),
                    _driveVisibilityService.ShowDriveAsync(driveLetter)
                );

                // Tells event-stream subscribers the letter is gone, wrapped as a DriveInfo with
                // priority 0.
                _eventStream.Publish(
                    DriveScannerActor.DrivesLostEvent.Create([
                        DriveScannerActor.DriveInfoPriority.Create((DriveInfoBase) new DriveInfo(networkDrive.DriveLetter), 0)
                    ])
                );
            }
            
            networkDrives.Remove(networkDrive);
        }
        
        // Runs even when the id was not found, so the list is saved unchanged and secret removal
        // is still requested; the Ask waits for a SecretRemovedEvent reply.
        await Task.WhenAll(
            _persistence.SaveNetworkDrivesAsync(networkDrives),
            _securityManager.Ask<SecretRemovedEvent>(
                new RemoveSecretCommand(msg.Id.ToString())
            )
        );

        _bus.Publish(NetworkDriveRemoved.Instance);
    }
    
    private async Task Handle(TryUnmapNetworkDrives msg)
    {
        // All removals below share one 30-second token, so the whole batch, not each drive, gets
        // 30 seconds.
        using var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        
        await Task.WhenAll(
            msg.DriveLetters.Select(driveLetter =>
            _networkDriveService.RemoveAsync(driveLetter, cancellationTokenSource.Token)));
        
        await _driveVisibilityService.ShowAllAsync();

        Sender.Tell(NetworkDrivesUnmapped.Instance);
    }
}
