/*
 * Base page component that guards navigation on initialization using EULA acceptance and the
 * operation mode. The checks run in order and each redirect ends the method. A non-root URI
 * without an accepted EULA goes to the base URI, and an UNDEFINED mode reloads the root. The setup
 * page with a mode already chosen goes to DipDetails, and pages that do not allow a missing mode
 * send NONE to SystemSetup.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using static SelreDor.UI.Domain.Enums;
using SelreDor.UI.Pages.Index.Services;

namespace SelreDor.UI.Shared
{
    public abstract class BaseIndex : ComponentBase
    {
        protected OperationModeStatus OperationMode;

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        private IOperationModeService OperationModeService { get; set; }

        [Inject]
        private IEulaAcceptanceService EulaPersistence { get; set; }

        protected abstract bool AllowNavigationWithoutOperationMode { get; }

        protected BaseIndex()
        {
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            if (!NavigationManager.BaseUri.Equals(NavigationManager.Uri) && !EulaPersistence.IsEulaAccepted())
            {
                NavigationManager.NavigateTo(NavigationManager.BaseUri);

                return;
            }

            OperationMode = OperationModeService.GetOperationMode();

            if (OperationModeStatus.UNDEFINED == OperationMode)
            {
                NavigationManager.NavigateTo("", true);

                return;
            }

            // Contains matches the text anywhere in the URI, the query string included.
            if (NavigationManager.Uri.Contains("SystemSetup") && OperationModeStatus.NONE != OperationMode)
            {
                NavigationManager.NavigateTo("DipDetails", true);

                return;
            }

            if (AllowNavigationWithoutOperationMode)
            {
                return;
            }

            if (OperationModeStatus.NONE == OperationMode)
            {
                NavigationManager.NavigateTo("SystemSetup", true);
            }
        }
    }
}
