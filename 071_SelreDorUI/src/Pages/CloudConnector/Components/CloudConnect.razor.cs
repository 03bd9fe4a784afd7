/*
 * Runs a form that registers with a remote portal in two round trips over a SignalR hub.
 * RequestUserCompanies validates the user ID and password, then asks CloudData for the user's
 * companies. Hub callbacks then either open a modal to pick from several companies or register
 * directly through RegisterDIP. Registration results come back on another hub callback. The
 * _isObtainingCompanies and _isRegistering flags track the request in progress, and the cascading
 * Parent shows or hides alerts.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Akka.Features.CloudProvider.DTOs;
using SelreDor.UI.Components;
using SelreDor.UI.Domain.Contract;
using SelreDor.UI.Domain.DTOs;
using SelreDor.UI.Domain.Enumerations;
using SelreDor.UI.Pages.CloudConnector.ViewModels;
using SelreDor.UI.Resources;
using Style = SelreDor.UI.Components.Style;

namespace SelreDor.UI.Pages.CloudConnector.Components
{
    public partial class CloudConnect
    {
        #region Fields

        private bool _showModal;
        /// <summary>
        /// Set while a company lookup is pending. RequestUserCompanies uses it to ignore repeat
        /// clicks, and the hub handlers or closing the modal clear it.
        /// </summary>
        private bool _isObtainingCompanies;

        /// <summary>
        /// Starts empty and is filled only when the lookup returns more than one company, giving
        /// the modal its choices.
        /// </summary>
        private RemotePortalCompany[] _userCompanies = [];
        private string? _userId;
        private string? _password;
        private bool _isRegistering;

        private const string REMOTE_PORTAL_LOGIN_URL = "https://remote.portal.example/login";
        private const string REMOTE_PORTAL_SIGN_UP_URL = "https://remote.portal.example/signup";
        private const string REMOTE_PORTAL_LEARN_MORE = "https://www.vendor.example/news/product-news/remote-system-management/";

        #endregion Fields

        #region Properties

        [Inject] private ICloudProvider CloudConnectorService { get; set; } = null!;
        [Inject] private ICloudData CloudData { get; set; } = null!;

        [Parameter, EditorRequired]
        public HubConnection CloudConnectorHubConnection { get; set; } = null!;

        /// <summary>
        /// Whitespace-only input counts as missing, so "  " for either value fails validation.
        /// </summary>
        private bool _isFormValid =>
            !string.IsNullOrWhiteSpace(_userId) && !string.IsNullOrWhiteSpace(_password);

        [CascadingParameter] private IBundler Parent { get; set; } = null!;

        #endregion Properties

        #region Lifecycle Methods

        /// <summary>
        /// Hub handlers are attached once, here, and stay in place for the component's lifetime.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            if (CloudConnectorHubConnection != null)
            {
                // Remove comes before each On so that re-initializing against the same shared
                // connection does not stack duplicate handlers. Without it, each event would fire
                // several times.
                CloudConnectorHubConnection.Remove("OnRegistrationProcessed");
                CloudConnectorHubConnection.On<RegistrationResult>("OnRegistrationProcessed", HandleRegistrationProcessed);

                CloudConnectorHubConnection.Remove("OnUserCompaniesObtained");
                CloudConnectorHubConnection.On<IReadOnlyCollection<UserCompanyDetails>>("OnUserCompaniesObtained", HandleUserCompaniesObtained);

                CloudConnectorHubConnection.Remove("OnErrorObtainingUserCompanies");
                CloudConnectorHubConnection.On("OnErrorObtainingUserCompanies", HandlerErrorObtainingUserCompanies);
            }
        }

        #endregion Lifecycle Methods

        #region Event Handlers
        /// <summary>
        /// Runs on a hub callback rather than the renderer's thread, which is why the final
        /// re-render goes through InvokeAsync.
        /// </summary>
        internal void HandleRegistrationProcessed(RegistrationResult result)
        {
            // Only a failure resets both flags here; on success they keep their current values.
            if (!result.Success)
            {
                (string message, Icon icon, Style style) = GetError(result.Status, result.Message);
                Parent.ShowAlert(message, icon, style);

                _isObtainingCompanies = false;
                _isRegistering = false;
            }

            _showModal = false;

            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Both flags are cleared first, so a lookup that ends in the modal leaves no spinner
        /// running.
        /// </summary>
        private void HandleUserCompaniesObtained(IReadOnlyCollection<UserCompanyDetails> companies)
        {
            _isRegistering = false;
            _isObtainingCompanies = false;

            // With two or more companies the user must choose one. Otherwise the else branch
            // registers with the RemoteId of the first element, e.g. a single returned company is
            // used without showing the modal.
            if (companies.Count > 1)
            {
                _userCompanies = companies
                    .Select(company => (RemotePortalCompany)company!)
                    .ToArray();
                _showModal = true;
            }
            else
            {
                RegisterDIP(companies.First()
                                     .RemoteId);
                _isRegistering = true;
            }

            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears the pending flag so the user can retry, and shows the generic unknown-error
        /// alert.
        /// </summary>
        private void HandlerErrorObtainingUserCompanies()
        {
            _isObtainingCompanies = false;
            Parent.ShowAlert(RemotePortalResource.ERROR_UNKNOWN, Icon.ERROR, Style.ERROR);
        }
        #endregion Event Handlers

        #region Actions Methods

        /// <summary>
        /// The null-forgiving credentials rely on RequestUserCompanies having already checked
        /// _isFormValid before any company list could arrive.
        /// </summary>
        private void RegisterDIP(string companyId)
        {
            _isRegistering = true;
            CloudConnectorService.RegisterDIP(_userId!, _password!, companyId);
        }

        private void RequestUserCompanies()
        {
            // Any earlier alert is cleared so only the result of this attempt stays visible.
            Parent.HideAlert();

            if (!_isFormValid)
            {
                Parent.ShowAlert(RemotePortalResource.INVALID_CREDENTIALS, Icon.WARNING, Style.WARNING);
                return;
            }

            // Ignores a second request while the first is still in flight.
            if (_isObtainingCompanies)
                return;

            _isObtainingCompanies = true;
            CloudData.RequestUserCompanies(_userId!, _password!);
        }

        /// <summary>
        /// Dismissing the modal without choosing clears the pending state so a new lookup can be
        /// started.
        /// </summary>
        private void OnModalClosed()
        {
            _isObtainingCompanies = false;
            _showModal = false;
        }

        #endregion Actions Methods

        #region Converts

        /// <summary>
        /// Maps a failed registration status to its resource message and alert look. Only
        /// WRONG_CREDENTIALS is shown as a warning; every other listed status is an error.
        /// CLOUD_CONNECTOR_DOWN and UNKNOWN share ERROR_UNKNOWN. A status not listed falls through
        /// to the server-supplied originalMessage.
        /// </summary>
        private static (string message, Icon icon, Style style) GetError(RegisterStatus status, string originalMessage) =>
            status switch
            {
                RegisterStatus.CLOUD_CONNECTOR_DOWN => (RemotePortalResource.ERROR_UNKNOWN, Icon.ERROR, Style.ERROR),
                RegisterStatus.UNKNOWN => (RemotePortalResource.ERROR_UNKNOWN, Icon.ERROR, Style.ERROR),
                RegisterStatus.NO_CONNECTIVITY => (RemotePortalResource.ERROR_NO_CONNECTIVITY, Icon.ERROR, Style.ERROR),
                RegisterStatus.WRONG_CREDENTIALS => (RemotePortalResource.INVALID_CREDENTIALS, Icon.WARNING, Style.WARNING),
                RegisterStatus.PROVISIONING_FAILURE => (RemotePortalResource.ERROR_PROVISIONING_FAILURE, Icon.ERROR, Style.ERROR),
                RegisterStatus.CERTIFICATE_FAILURE => (RemotePortalResource.ERROR_CERTIFICATE_FAILURE, Icon.ERROR, Style.ERROR),
                RegisterStatus.SERVICE_UNAVAILABLE => (RemotePortalResource.ERROR_SERVICE_UNAVAILABLE, Icon.ERROR, Style.ERROR),
                RegisterStatus.REQUEST_ERROR => (RemotePortalResource.ERROR_REQUEST_ERROR, Icon.ERROR, Style.ERROR),
                RegisterStatus.UNSUPPORTED_TYPE => (RemotePortalResource.ERROR_UNSUPPORTED_TYPE, Icon.ERROR, Style.ERROR),
                RegisterStatus.OUTDATED_VERSION => (RemotePortalResource.ERROR_OUTDATED_VERSION, Icon.ERROR, Style.ERROR),
                RegisterStatus.USER_AUTHORIZATION_ERROR => (RemotePortalResource.ERROR_USER_AUTHORIZATION, Icon.ERROR, Style.ERROR),
                RegisterStatus.IOT_DISABLED => (RemotePortalResource.ERROR_IOT_DISABLED, Icon.ERROR, Style.ERROR),
                RegisterStatus.NO_DEFAULT_COMPANY => (RemotePortalResource.ERROR_NO_DEFAULT_COMPANY, Icon.ERROR, Style.ERROR),
                RegisterStatus.ACCESS_DENIED => (RemotePortalResource.ERROR_ACCESS_DENIED, Icon.ERROR, Style.ERROR),
                RegisterStatus.DUPLICATE_SERIAL_NUMBER => (RemotePortalResource.ERROR_DUPLICATE_SERIAL_NUMBER, Icon.ERROR, Style.ERROR),
                RegisterStatus.DEVICE_STILL_IN_USE => (RemotePortalResource.ERROR_DEVICE_IN_USE, Icon.ERROR, Style.ERROR),
                RegisterStatus.CERTIFICATE_CANT_BE_ISSUED => (RemotePortalResource.ERROR_CERTIFICATE_CANT_BE_ISSUED, Icon.ERROR, Style.ERROR),
                RegisterStatus.CERTIFICATE_DONT_MATCH_CSR => (RemotePortalResource.ERROR_CERTIFICATE_DONT_MATCH_CSR, Icon.ERROR, Style.ERROR),
                RegisterStatus.INVALID_REMOTE_PORTAL_URL => (RemotePortalResource.ERROR_INVALID_REMOTE_PORTAL_URL, Icon.ERROR, Style.ERROR),
                _ => (originalMessage, Icon.ERROR, Style.ERROR),
            };

        #endregion Converts
    }
}
