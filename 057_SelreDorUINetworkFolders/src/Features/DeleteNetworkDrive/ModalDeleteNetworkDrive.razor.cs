/*
 * Code-behind for the delete modal. On initialization it hooks the injected view model's
 * NetworkDriveDeleted event, and it forwards that event to the parent's NetworkDriveDeleted
 * callback. Dispose removes the handler again so the view model no longer calls into a removed
 * component.
 */
using System;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkFolders.Features.DeleteNetworkDrive;

public partial class ModalDeleteNetworkDrive : ComponentBase, IDisposable
{
    public const string NAME = nameof(ModalDeleteNetworkDrive);

    [Parameter, EditorRequired]
    public NetworkDriveDto? SelectedDrive { get; set; }

    [Parameter, EditorRequired]
    public EventCallback CancelButtonClicked { get; set; }

    [Parameter, EditorRequired]
    public EventCallback NetworkDriveDeleted { get; set; }

    [Inject] internal IDeleteNetworkDriveViewModel ViewModel { get; set; } = null!;

    protected override void OnInitialized()
    {
        ViewModel.NetworkDriveDeleted += OnNetworkDriveDeleted;
    }

    private void OnNetworkDriveDeleted(object? sender, EventArgs e)
    {
        // The event comes from the view model's bus handler, so the parent callback is dispatched
        // through the component's InvokeAsync.
        InvokeAsync(NetworkDriveDeleted.InvokeAsync);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The handler is only detached when disposing explicitly.
        if (!disposing)
            return;

        ViewModel.NetworkDriveDeleted -= OnNetworkDriveDeleted;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
