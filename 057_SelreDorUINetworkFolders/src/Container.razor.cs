/*
 * Hosts the network drive list and shows at most one modal beneath it, choosing which by the
 * string in _modal. The list's edit, delete and add callbacks set the selected drive and the modal
 * name. Every modal's cancel or completion callback runs HideModal, which clears both, and the
 * EventCallback then re-renders the component so the modal disappears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;
using SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

namespace SelreDor.UI.NetworkFolders;

public class Container : ComponentBase
{
    /// <summary>
    /// Holds the nameof of the modal component to render, or empty for none; the switch in
    /// BuildRenderTree compares against the same nameof values.
    /// </summary>
    private string _modal = string.Empty;
    private NetworkDriveDto? _selectedNetworkDrive;

    private void OpenDeleteModal(NetworkDriveDto networkDrive)
    {
        _selectedNetworkDrive = networkDrive;
        _modal = nameof(ModalDeleteNetworkDrive);
    }

    private void OpenEditModal(NetworkDriveDto networkDrive)
    {
        _selectedNetworkDrive = networkDrive;
        _modal = nameof(ModalConfigureNetworkDrive);
    }

    /// <summary>
    /// Resets both fields together so a later add does not reuse the drive chosen by an earlier
    /// edit or delete.
    /// </summary>
    private void HideModal()
    {
        _modal = string.Empty;
        _selectedNetworkDrive = null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<NetworkDrivesList>(0);
        builder.AddComponentParameter(1, "EditButtonClicked", EventCallback.Factory.Create<NetworkDriveDto>(this, OpenEditModal));
        builder.AddComponentParameter(2, "DeleteButtonClicked", EventCallback.Factory.Create<NetworkDriveDto>(this, OpenDeleteModal));
        // Add sets only the modal name, so the configure modal receives whatever
        // _selectedNetworkDrive holds, which is null at start and after HideModal.
        builder.AddComponentParameter(3, "AddButtonClicked", EventCallback.Factory.Create(this, () =>
        {
            _modal = nameof(ModalConfigureNetworkDrive);
        }));
        builder.CloseComponent();

        // An empty _modal matches no case, so only the list is rendered; each branch uses its own
        // fixed sequence numbers so Blazor's diffing can tell the two modal subtrees apart.
        switch (_modal)
        {
            case nameof(ModalConfigureNetworkDrive):
                builder.OpenComponent<ModalConfigureNetworkDrive>(4);
                builder.AddComponentParameter(5, "SelectedNetworkDrive", _selectedNetworkDrive);
                builder.AddComponentParameter(6, "CancelButtonClicked", EventCallback.Factory.Create(this, HideModal));
                builder.AddComponentParameter(7, "NetworkDriveConfigured", EventCallback.Factory.Create(this, HideModal));
                builder.CloseComponent();
                break;
            case nameof(ModalDeleteNetworkDrive):
                builder.OpenComponent<ModalDeleteNetworkDrive>(8);
                builder.AddComponentParameter(9, "SelectedDrive", _selectedNetworkDrive);
                builder.AddComponentParameter(10, "NetworkDriveDeleted", EventCallback.Factory.Create(this, HideModal));
                builder.AddComponentParameter(11, "CancelButtonClicked", EventCallback.Factory.Create(this, HideModal));
                builder.CloseComponent();
                break;
        }
    }
}
