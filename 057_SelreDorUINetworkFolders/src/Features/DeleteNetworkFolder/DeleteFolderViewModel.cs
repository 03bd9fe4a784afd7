/*
 * Starts a folder deletion and reports when it ends. RemoveFolder sets Loading and sends
 * RemoveNetworkFolder to the delete actor, which publishes NetworkFolderRemoved on the component
 * bus when it is done. The subscription made in the constructor then clears Loading and raises
 * NetworkFolderDeleted, and Dispose must run to drop that subscription.
 */
using Akka.Actor;
using Akka.Hosting;

using SelreDor.UI.Components.Messaging;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal sealed class DeleteFolderViewModel : IDeleteFolderViewModel, IDisposable
{
    private readonly IActorRef _actor;
    private readonly IComponentBus _bus;

    public bool Loading { get; private set; }

    public event EventHandler NetworkFolderDeleted;

    public DeleteFolderViewModel(IRequiredActor<DeleteNetworkFolderActor> actor, IComponentBus bus)
    {
        _actor = actor.ActorRef;
        _bus = bus;

        _bus.Subscribe<NetworkFolderRemoved>(OnNetworkFolderRemoved);
    }

    public void RemoveFolder(Guid id)
    {
        Loading = true;
        _actor.Tell(new RemoveNetworkFolder(id, CancellationToken.None));
    }

    private void OnNetworkFolderRemoved(NetworkFolderRemoved message)
    {
        Loading = false;
        NetworkFolderDeleted?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose() =>
        _bus.Unsubscribe<NetworkFolderRemoved>(OnNetworkFolderRemoved);
}
