/*
 * Polls local network and internet connectivity, shows both states, and reports each reading to
 * the parent through callbacks. Starting values come from the previous-status parameters, so the
 * first render shows the last known state. One check runs at once, then a System.Timers.Timer
 * repeats it at the configured interval. Timer ticks run on a thread pool thread, so GetStatus
 * hands the callbacks and the render to the component's dispatcher with InvokeAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Options;
using SelreDor.UI.Components;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.Resources;
using System.Timers;

namespace SelreDor.UI.NetworkSettings.Components
{
    public partial class NetworkStatus : ComponentBase, IDisposable
    {
        #region Properties

        [Inject] private IInternetConnectionService _internetConnectionService { get; set; } = default!;
        [Inject] private INetworkSettingsService _networkSettingsService { get; set; } = default!;
        [Inject] private IOptions<NetworkSettingsOptions> _networkSettingsOptions { get; set; } = default!;


        /// <summary>
        /// Hide the local network connection status
        /// </summary>
        [Parameter] public bool HideLocalNetwork { get; set; } = false;

        [Parameter] public EventCallback<bool> LocalNetworkStatusObtained { get; set; }

        [Parameter] public EventCallback<bool> InternetStatusObtained { get; set; }

        [Parameter] public bool PreviousInternetStatus { get; set; }
        [CascadingParameter] public bool PreviousNetworkStatus { get; set; }
        private bool _isLocalNetworkConnected;
        private bool _isInternetConnected;
        private System.Timers.Timer _timer = default!;

        #endregion

        #region Life cycle methods

        protected override void OnInitialized()
        {
            _isInternetConnected = PreviousInternetStatus;
            _isLocalNetworkConnected = PreviousNetworkStatus;

            _ = GetStatus();
            // The interval is in milliseconds, and the timer keeps repeating until Dispose stops
            // it.
            _timer = new System.Timers.Timer(_networkSettingsOptions.Value.DefaultNetworkStatusScanPolling);
            _timer.Elapsed += (_, _) => _ = GetStatus();
            _timer.Start();
        }
        #endregion

        #region Private methods 

        private async Task GetStatus()
        {
            var networkInterfaceName = _networkSettingsService.GetSelectedNetworkInterfaceName();
            _isLocalNetworkConnected = _networkSettingsService.IsConnected(networkInterfaceName);
            // The local status depends on the interface that the settings service reports as
            // selected; the internet status is awaited from a task-valued property.
            _isInternetConnected = await _internetConnectionService.IsConnectedAsync;

            await InvokeAsync(() =>
            {
                // The callbacks are not awaited, so the render below does not wait for the
                // parents' handlers.
                _ = LocalNetworkStatusObtained.InvokeAsync(_isLocalNetworkConnected);
                _ = InternetStatusObtained.InvokeAsync(_isInternetConnected);
                StateHasChanged();
            });
        }

        /// <summary>
        /// Example: true maps to SUCCESS_DARK and false to ERROR_DARK; GetStatusIcon pairs these
        /// with CHECK and CLOSE_SMALL.
        /// </summary>
        private static Style GetStatusStyle(bool connected)
            => connected ? Style.SUCCESS_DARK : Style.ERROR_DARK;

        private static Icon GetStatusIcon(bool connected)
            => connected ? Icon.CHECK : Icon.CLOSE_SMALL;

        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional calls cover disposal before OnInitialized has created the
                // timer.
                _timer?.Stop();
                _timer?.Dispose();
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
