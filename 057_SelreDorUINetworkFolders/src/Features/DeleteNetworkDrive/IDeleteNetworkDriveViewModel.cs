/*
 * Contract for removing a drive by Id, exposing Loading and a NetworkDriveDeleted event.
 */
namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

internal interface IDeleteNetworkDriveViewModel : IDisposable
{
    bool Loading { get; }

    event EventHandler? NetworkDriveDeleted;

    void RemoveNetworkDrive(Guid id);
}
