/*
 * Deletes a folder by id, exposing loading state and a deletion event.
 */
namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;

internal interface IDeleteFolderViewModel : IDisposable
{
    event EventHandler NetworkFolderDeleted;

    bool Loading { get; }

    void RemoveFolder(Guid id);
}
