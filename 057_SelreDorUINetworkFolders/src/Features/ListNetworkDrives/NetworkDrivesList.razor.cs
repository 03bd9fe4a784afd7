/*
 * Blazor component that passes add, edit and delete clicks to its parent and re-renders when the
 * injected view model reports a change.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkDrives;

public partial class NetworkDrivesList : IDisposable
{
    [Parameter]
    [EditorRequired]
    public EventCallback<NetworkDriveDto> DeleteButtonClicked { get; set; }

    [Parameter]
    [EditorRequired]
    public EventCallback<NetworkDriveDto> EditButtonClicked { get; set; }

    [Parameter]
    [EditorRequired]
    public EventCallback AddButtonClicked { get; set; }

    [Inject]
    internal INetworkDrivesListViewModel ViewModel { get; set; } = default!;

    protected override void OnAfterRender(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }

        // Runs once, after the first render; subscribing before Init lets changes raised during
        // initialisation trigger a re-render.
        ViewModel.PropertyChanged += OnPropertyChanged;
        ViewModel.Init();
    }

    /// <summary>
    /// InvokeAsync moves StateHasChanged onto the renderer's context, since the event may fire
    /// elsewhere.
    /// </summary>
    private void OnPropertyChanged(object? _, EventArgs e)
        => InvokeAsync(StateHasChanged);

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Detach the handler before disposing the view model.
        ViewModel.PropertyChanged -= OnPropertyChanged;
        ViewModel.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
