/*
 * Blazor modal that hosts the configure view model. On init it subscribes to the view model's
 * events and, when editing, fills in path, username and id. It sends those events back onto the
 * component's dispatcher through InvokeAsync, and on dispose it detaches them and disposes the
 * view model.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.NetworkFolders.DTOs;

namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkFolder;

public partial class ModalConfigureNetworkFolder : ComponentBase, IDisposable
{
	public const string NAME = nameof(ModalConfigureNetworkFolder);

	[Parameter, EditorRequired] public EventCallback NetworkFolderConfigured { get; set; }
	[Parameter, EditorRequired] public EventCallback CancelButtonClicked     { get; set; }
	[Parameter, EditorRequired] public NetworkFolderDto? SelectedNetworkFolder { get; set; }
	[Inject] internal IConfigureNetworkFolderViewModel ViewModel { get; set; } = null!;

	protected override void OnInitialized()
	{
		ViewModel.NetworkFolderConfigured += OnNetworkFolderConfigured;
		ViewModel.PropertyChanged         += OnPropertyChanged;

		// With no selection, NetworkDriveId stays null, so a successful validation leads to a
		// mapping rather than an edit.
		if(SelectedNetworkFolder is null)
		{
			return;
		}

		// The password is not filled in, so the button stays disabled until the user enters it
		// again.
		ViewModel.Path.Value        = SelectedNetworkFolder.Path;
		ViewModel.Username.Value    = SelectedNetworkFolder.Username;
		ViewModel.NetworkDriveId    = SelectedNetworkFolder.Id;
	}

	private void OnNetworkFolderConfigured(object? _, EventArgs __) => InvokeAsync(NetworkFolderConfigured.InvokeAsync);

	/// <summary>
	/// InvokeAsync runs StateHasChanged on the renderer's context, since the event can come from a
	/// bus callback.
	/// </summary>
	private void OnPropertyChanged(object? _, EventArgs __) => InvokeAsync(StateHasChanged);

	private void OnCancelClicked()
	{
		// Cancels the pending request before telling the parent.
		ViewModel.CancelButtonCommand();
		CancelButtonClicked.InvokeAsync();
	}

	protected virtual void Dispose(bool disposing)
	{
		if(!disposing)
		{
			return;
		}

		ViewModel.PropertyChanged                -= OnPropertyChanged;
		ViewModel.NetworkFolderConfigured -= OnNetworkFolderConfigured;
		ViewModel.Dispose();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
