/*
 * Code-behind for a Blazor list component that declares required add, edit and delete callbacks
 * and keeps its rendering in step with an injected view model. After the first render it
 * subscribes to the view model's PropertyChanged and calls Init to start loading, and each change
 * then schedules a re-render. Disposing the component unsubscribes and disposes the view model.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.NetworkFolders.DependencyInjection;
using SelreDor.UI.NetworkFolders.DTOs;
using SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;
using SelreDor.UI.NetworkFolders.Features.DeleteNetworkFolder;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using Akka.Hosting;
using Akka.Actor;
using Microsoft.Extensions.Options;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Resources;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.Components.Forms;
using SelreDor.UI.Components.Tooltips;
using SelreDor.UI.Components.Loadings;
using SelreDor.UI.Components.Tables;

namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;

public partial class NetworkFoldersList : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
{
    [Parameter, EditorRequired]
    public EventCallback<NetworkFolderDto> DeleteButtonClicked { get; set; }

    [Parameter, EditorRequired]
    public EventCallback<NetworkFolderDto> EditButtonClicked { get; set; }

    [Parameter, EditorRequired]
    public EventCallback AddButtonClicked { get; set; }

    [Inject]
    internal INetworkFoldersListViewModel? ViewModel { get; set; }

    protected override void OnAfterRender(bool firstRender)
    {
        if (!firstRender) return;
        ViewModel!.PropertyChanged += OnPropertyChanged;
        ViewModel?.Init();
    }

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the renderer's dispatcher, so a change raised on another
    /// thread can still re-render.
    /// </summary>
    private void OnPropertyChanged(object? d, EventArgs e) =>
        InvokeAsync(StateHasChanged);

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing) return;

        // Removing a handler that was never added does nothing, so disposal before the first
        // render does not fail here.
        ViewModel!.PropertyChanged-= OnPropertyChanged;
        ViewModel.Dispose();
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    
}
