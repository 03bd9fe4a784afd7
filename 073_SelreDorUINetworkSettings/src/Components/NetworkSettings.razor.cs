/*
 * Runs the network settings step inside a host container. It responds to the container's revert
 * and next button events, checks the step through the view model, and raises the cascaded
 * SettingsApplied callback when the step may proceed. Handlers are attached in OnInitialized and
 * removed in Dispose. Each view model change queues a re-render through InvokeAsync, so updates
 * that arrive off the renderer's dispatcher are moved onto it.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.NetworkSettings.ViewModels;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkSettings.Components
{
    public partial class NetworkSettings : IDisposable
    {
        #region Properties

        [Inject] private INetworkSettingsViewModel ViewModel { get; set; } = default!;
        [Inject] private IAlertService AlertService { get; set; } = default!;
        [CascadingParameter] public required INetworkSettingsContainer Container { get; set; }
        [CascadingParameter] private EventCallback SettingsApplied { get; set; }
        /// <summary>
        /// True only when settings are manual and at least one of the five address fields has
        /// changed; the computer name is not checked. Example: AutoSettings false with only
        /// SubnetMask changed gives true, while AutoSettings true gives false whatever has changed.
        /// </summary>
        private bool _showTestContainer => !ViewModel.AutoSettings && (ViewModel.IPAddress.Changed || ViewModel.SubnetMask.Changed || ViewModel.DefaultGateway.Changed || ViewModel.DNSPrefered.Changed || ViewModel.DNSAlternative.Changed);

        #endregion

        #region Life cycle methods

        protected override void OnInitialized()
        {
            ViewModel.PropertyChanged += ViewModel_PropertyChanged!;
            Container.RevertChangesButtonClicked += OnRevertChangesButtonClicked;
            Container.NextButtonClicked += OnNextButtonClicked;
        }

        #endregion

        #region Private methods

        private void OnRevertChangesButtonClicked(object? sender, EventArgs e)
        {
            // Every editable field is reset, then a render is queued, because Blazor does not
            // re-render on its own for events raised by the container.
            ViewModel.ComputerName.ResetAll();
            ViewModel.IPAddress.ResetAll();
            ViewModel.SubnetMask.ResetAll();
            ViewModel.DefaultGateway.ResetAll();
            ViewModel.DNSPrefered.ResetAll();
            ViewModel.DNSAlternative.ResetAll();
            _ = InvokeAsync(StateHasChanged);
        }

        private void OnNextButtonClicked(object? sender, EventArgs e)
        {
            // Any earlier alert is cleared first, so only the outcome of this click is shown.
            AlertService.Hide();

            if (!ViewModel.IsLocalNetworkConnected)
            {
                AlertService.ShowWarning(NetworkSettingsResource.LOCAL_NETWORK_REQUIRED);
                return;
            }

            // A false result stops here without raising SettingsApplied, so the step does not
            // advance.
            if (!ViewModel.ChangeComputerName())
            {
                return;
            }

            _ = SettingsApplied.InvokeAsync();
        }

        private void ViewModel_PropertyChanged(object sender, EventArgs e)
        {
            _ = InvokeAsync(StateHasChanged);
        }
        #endregion


        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged!;
                Container.RevertChangesButtonClicked -= OnRevertChangesButtonClicked;
                Container.NextButtonClicked -= OnNextButtonClicked;
                ViewModel.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
