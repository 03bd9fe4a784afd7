/*
 * Connects an injected network-drive view model to a Blazor modal and its parent. On
 * initialization it subscribes to the view model's NetworkDriveConfigured and PropertyChanged
 * events. If the parent passed a drive, it also seeds the view model with that drive's path,
 * username and id. Each view model event is sent through InvokeAsync, which either notifies the
 * parent or re-renders the modal. Disposal removes both handlers and disposes the view model, so
 * the view model's lifetime is bound to this component.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.NetworkFolders.Abstractions.DTOs;
using SelreDor.UI.Resources;
using System;
namespace SelreDor.UI.NetworkFolders.Features.ConfigureNetworkDrive
{
    public partial class ModalConfigureNetworkDrive : ComponentBase, IDisposable
    {
        #region Constants

        public const string NAME = "ModalConfigureNetworkDrive";

        #endregion Constants

        #region Parameters

        [Parameter]
        [EditorRequired]
        public EventCallback NetworkDriveConfigured { get; set; }

        [Parameter]
        [EditorRequired]
        public EventCallback CancelButtonClicked { get; set; }

        [Parameter]
        [EditorRequired]
        public NetworkDriveDto SelectedNetworkDrive { get; set; }

        #endregion Parameters

        #region Injected Services

        [Inject]
        internal IConfigureNetworkDriveViewModel ViewModel { get; set; }

        #endregion Injected Services

        #region Lifecycle

        protected override void OnInitialized()
        {
            ViewModel.NetworkDriveConfigured += OnNetworkDriveConfigured;
            ViewModel.PropertyChanged += OnPropertyChanged;

            // When editing, the form is pre-filled from the selected drive and the id is kept.
            // With no drive, the view model keeps whatever state it started with.
            if (SelectedNetworkDrive is not null)
            {
                ViewModel.Path.Value = SelectedNetworkDrive.Path;
                ViewModel.Username.Value = SelectedNetworkDrive.Username;
                ViewModel.NetworkDriveId = SelectedNetworkDrive.Id;
            }
        }

        private void OnNetworkDriveConfigured(object c, EventArgs e)
        {
            // The parent callback is scheduled on the renderer's context, and the returned task is
            // not awaited here.
            InvokeAsync(NetworkDriveConfigured.InvokeAsync);
        }

        private void OnPropertyChanged(object c, EventArgs e)
        {
            // Any view model property change causes a re-render on the renderer's context.
            InvokeAsync(StateHasChanged);
        }

        private void OnCancelClicked()
        {
            ViewModel.CancelButtonCommand();
            // The parent notification runs without being awaited, after the view model has handled
            // the cancel.
            _ = CancelButtonClicked.InvokeAsync();
        }

        #endregion Lifecycle

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // Only the public Dispose passes true; otherwise there is nothing to release.
            if (!disposing)
            {
                return;
            }

            ViewModel.PropertyChanged -= OnPropertyChanged;
            ViewModel.NetworkDriveConfigured -= OnNetworkDriveConfigured;
            ViewModel.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }
}
