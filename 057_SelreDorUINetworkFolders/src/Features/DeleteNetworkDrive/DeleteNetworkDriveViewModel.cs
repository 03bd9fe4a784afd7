/*
 * Sends a drive removal request to the delete actor and waits on the bus for the reply. When
 * NetworkDriveRemoved arrives, it clears Loading and raises NetworkDriveDeleted. The reply carries
 * no id, so any NetworkDriveRemoved completes the pending delete. The subscription is taken in the
 * constructor and released in Dispose.
 */
using System;
using System.Threading;
using Akka.Actor;
using Akka.Hosting;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

internal sealed class DeleteNetworkDriveViewModel : IDeleteNetworkDriveViewModel, IDisposable
{
    private readonly IActorRef _actor;
    private readonly IComponentBus _bus;

    public bool Loading { get; private set; }

    public event EventHandler? NetworkDriveDeleted;

    public DeleteNetworkDriveViewModel(
        IRequiredActor<DeleteNetworkDriveActor> actor,
        IComponentBus bus)
    {
        _actor = actor.ActorRef;
        _bus = bus;
        _bus.Subscribe<NetworkDriveRemoved>(OnNetworkDriveRemoved);
    }

    public void RemoveNetworkDrive(Guid id)
    {
        Loading = true;
        // CancellationToken.None means this request cannot be cancelled from here.
        _actor.Tell(new RemoveNetworkDrive(id, CancellationToken.None));
    }

    private void OnNetworkDriveRemoved(NetworkDriveRemoved message)
    {
        Loading = false;
        NetworkDriveDeleted?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        _bus.Unsubscribe<NetworkDriveRemoved>(OnNetworkDriveRemoved);
    }
}
