/*
 * Contract for the drive list: the drives, add-button state and tooltip, a change event, and Init.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

internal interface INetworkDrivesListViewModel : IDisposable
{
    bool AddButtonDisabled { get; }

    string AddTooltipText { get; }

    NetworkDriveViewModel[] NetworkDrives { get; }

    event EventHandler? PropertyChanged;

    void Init();
}
