/*
 * Startup landing body that shows a loading badge while it asks for the operation mode over the
 * software hub. After each render, it sends the request once the hub reports Connected, and it
 * sends it only once. The reply arrives through HandleOperationModeCollected. That handler first
 * checks EULA acceptance, showing the EULA modal instead if it is missing. It then navigates to
 * SystemSetup when the mode is NONE and to DipDetails for any other defined mode. An UNDEFINED
 * mode leaves the loading badge in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Akka.Actors;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using SelreDor.UI.Pages.Index.Services;
using SelreDor.UI.Resources;
using SelreDor.UI.Shared;
using SelreDor.UI.SignalR;
using System.Collections.Generic;
using System.Threading.Tasks;
using IconComponent = SelreDor.UI.Components.Icons.Icon;
using UiIcon = SelreDor.UI.Components.Icon;

namespace SelreDor.UI.Pages.Index.Components
{
    public class Container : BaseContainer
    {
        /// <summary>
        /// Once true, the render tree holds only the EulaModal.
        /// </summary>
        private bool _showEula;
        /// <summary>
        /// Set only after a request is sent, so later renders retry while the hub is not yet
        /// connected; no request goes out until some render happens after the connection is up.
        /// </summary>
        private bool _isLoaded;

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IOperationModeService OperationModeService { get; set; }

        [Inject]
        private IEulaAcceptanceService EulaPersistence { get; set; }

        protected override IDictionary<Hubs, string> RegisterHubsURL()
        {
            return new Dictionary<Hubs, string>
            {
                { Hubs.SOFTWARE, NavigationManager.BaseUri.TrimEnd('/') + Hubs.SOFTWARE.URL }
            };
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!_isLoaded)
            {
                // Sending before the connection is up would fail, so the request waits for a
                // Connected state.
                if (HubConnectionState.Connected.Equals(_hubConnections[Hubs.SOFTWARE].State))
                {
                    await OperationModeService.RequestOperationModeAsync();
                    _isLoaded = true;
                }
            }
        }

        protected override void RegisterListeners()
        {
            _hubConnections[Hubs.SOFTWARE].On<ScannerManagerActor.OperationModeCollectedEvent>(
                "OnOperationModeCollectedNotification",
                HandleOperationModeCollected);
        }

        private void HandleOperationModeCollected(ScannerManagerActor.OperationModeCollectedEvent opModeEvent)
        {
            // EULA acceptance is checked before the mode, so with no acceptance stored no
            // navigation happens whatever mode arrives.
            if (!EulaPersistence.IsEulaAccepted())
            {
                _showEula = true;
                // The hub callback runs outside the renderer's context, so StateHasChanged is
                // marshalled through InvokeAsync.
                InvokeAsync(StateHasChanged);
                return;
            }

            if (opModeEvent.OperationMode == Domain.Enums.OperationModeStatus.UNDEFINED)
            {
                // An UNDEFINED mode leaves the loading screen as it is until another event
                // arrives.
                return;
            }

            if (opModeEvent.OperationMode == Domain.Enums.OperationModeStatus.NONE)
            {
                // forceLoad and replace are both false, so this is client-side navigation that
                // adds a history entry.
                NavigationManager.NavigateTo("SystemSetup", false, false);
            }
            else
            {
                NavigationManager.NavigateTo("DipDetails", false, false);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The early return replaces the whole loading UI with the modal.
            if (_showEula)
            {
                builder.OpenComponent<EulaModal>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "text-center col-12 pt-5");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "badge text-center border-5");
            builder.AddAttribute(5, "style", "background: #2cc8c8");
            builder.OpenComponent<IconComponent>(6);
            builder.AddComponentParameter(7, "IconName", (string)UiIcon.LOADING);
            builder.AddComponentParameter(8, "Class", "text-white");
            builder.CloseComponent();
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "d-block text-white text-uppercase");
            // The trailing dot is added as separate literal content after the resource text.
            builder.AddContent(12, StartupLoadingResource.INITIALIZING);
            builder.AddContent(13, ".");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
