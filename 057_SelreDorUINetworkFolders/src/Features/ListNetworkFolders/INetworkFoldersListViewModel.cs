/*
 * Contract exposing the folder list, add-button state and tooltip, with Init and change
 * notification.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;

internal interface INetworkFoldersListViewModel : IDisposable
{
    event EventHandler PropertyChanged;
    
    NetworkFolderViewModel[] NetworkFolders { get; }
    bool AddButtonDisabled { get; }
    string AddTooltipText { get; }
    void Init();
}
