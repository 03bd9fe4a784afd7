/*
 * Licence agreement modal shown at startup. During initialization the title is formatted with the
 * application version. The body shows the licence markup from resources and a checkbox that
 * mirrors into _isLicenseAgreementAccepted. If Accept is clicked while the box is unticked, a
 * warning alert appears and the modal stays open. If the box is ticked, the acceptance time is
 * stored through IEulaAcceptanceService and the app fully reloads at SystemSetup. Cancel closes
 * the application through ICloseAppService.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.About.Services;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Inputs;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.Pages.Index.Services;
using SelreDor.UI.Resources;
using System;
using System.Threading.Tasks;

namespace SelreDor.UI.Pages.Index.Components
{
    public class EulaModal : ComponentBase
    {
        /// <summary>
        /// Kept in step with the checkbox through its ValueChanged callback; OnAcceptClicked reads
        /// it.
        /// </summary>
        private bool _isLicenseAgreementAccepted;
        /// <summary>
        /// Nothing resets this flag and the alert is not closable, so the warning stays visible
        /// once shown.
        /// </summary>
        private bool _showAlert;
        /// <summary>
        /// Null until OnInitializedAsync finishes, so a render before the version arrives shows an
        /// empty title.
        /// </summary>
        private string _title;

        [Inject]
        private IEulaAcceptanceService EulaPersistence { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private ISelreDorVersionService VersionService { get; set; }

        [Inject]
        private ICloseAppService CloseAppService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var title = EulaResource.EULA_MODAL_TITLE;
            var version = await VersionService.GetVersionAsync();

            // The version fills a {0} placeholder if the resource text has one.
            _title = string.Format(title, version);
        }

        private void OnAcceptClicked()
        {
            if (!_isLicenseAgreementAccepted)
            {
                _showAlert = true;
                // Requests a re-render so the alert block in the body appears.
                InvokeAsync(StateHasChanged);
                return;
            }

            // The returned task is discarded, so navigation does not wait for the write; with the
            // registry implementation the write has already finished by the time the task is
            // returned.
            _ = EulaPersistence.AcceptEulaAsync(DateTimeOffset.UtcNow);
            // forceLoad true reloads the whole app, so startup state is rebuilt with the stored
            // acceptance.
            NavigationManager.NavigateTo("SystemSetup", true);
        }

        private void OnCancelClicked() =>
            CloseAppService.Close();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BaseModal>(0);
            builder.AddComponentParameter(1, "Id", "eula-modal");
            builder.AddComponentParameter(2, "AutoOpen", true);
            builder.AddComponentParameter(3, "AcceptButtonText", EulaResource.EULA_MODAL_ACCEPT_BUTTON);
            builder.AddComponentParameter(4, "CancelButtonText", EulaResource.EULA_MODAL_CANCEL_BUTTON);
            builder.AddComponentParameter(5, "AcceptButtonClicked", EventCallback.Factory.Create(this, OnAcceptClicked));
            builder.AddComponentParameter(6, "CancelButtonClicked", EventCallback.Factory.Create(this, OnCancelClicked));
            // The modal stays open on button clicks so that a rejected Accept can show the alert
            // in place.
            builder.AddComponentParameter(7, "CloseModalWhenClicked", false);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<ModalHeader>(9);
                modal.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
                {
                    header.AddMarkupContent(11, "<div class=\"ixdalin-supergraphic position-absolute start-0 top-0\"></div><img src=\"images/ixdalin_small_logo.svg\">");
                }));
                modal.CloseComponent();

                modal.OpenComponent<ModalBody>(13);
                modal.AddAttribute(14, "ChildContent", (RenderFragment)(body =>
                {
                    // The alert is rendered above the licence text only after a rejected Accept.
                    if (_showAlert)
                    {
                        body.OpenComponent<Alert>(15);
                        body.AddComponentParameter(16, "Id", "eula-alert");
                        body.AddComponentParameter(17, "Message", EulaResource.EULA_WARNING_MESSAGE);
                        body.AddComponentParameter(18, "Style", Style.WARNING);
                        body.AddComponentParameter(19, "Icon", (string)Icon.WARNING);
                        body.AddComponentParameter(20, "Closable", false);
                        body.AddComponentParameter(21, "Class", "rounded-0 mt-n4 mb-4 mx-n4");
                        body.CloseComponent();
                    }

                    body.OpenElement(22, "div");
                    body.AddAttribute(23, "class", "license");

                    body.OpenElement(24, "div");
                    body.AddAttribute(25, "class", "modal-title");
                    body.AddContent(26, _title);
                    body.CloseElement();

                    body.OpenElement(28, "div");
                    body.AddAttribute(29, "class", "license-content my-3");
                    // Casting to MarkupString renders the resource as raw HTML without encoding.
                    body.AddContent(30, (MarkupString)Resource.EULA_FILE);
                    body.CloseElement();

                    body.OpenComponent<InputCheckbox>(32);
                    body.AddComponentParameter(33, "Id", "eula-checkbox");
                    body.AddComponentParameter(34, "Text", EulaResource.EULA_MODAL_ACCEPT_TERMS_TEXT);
                    // Value together with ValueChanged forms a manual two-way binding to the
                    // acceptance flag.
                    body.AddComponentParameter(35, "Value", _isLicenseAgreementAccepted);
                    body.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                    {
                        _isLicenseAgreementAccepted = value;
                    }));
                    body.CloseComponent();

                    body.CloseElement();
                }));
                modal.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
