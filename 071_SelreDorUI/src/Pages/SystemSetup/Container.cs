/*
 * Hosts a four-step setup wizard (network settings, time settings, system manager update,
 * operation mode installation) and renders only the current step. On initialisation the step is
 * read from ISystemSetupService as an index into _steps. Every later change goes through the
 * StepSelected setter, which saves the new index and clears the software selection. Each step's
 * component reports completion through a callback that moves StepSelected to the next title, and
 * child components push status flags back into private fields that later renders read. The
 * SOFTWARE hub connection is handed to the banners and software lists.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.Pages.SystemSetup.Services;
using SelreDor.UI.Resources;
using SelreDor.UI.Shared;
using System;
using System.Collections.Generic;

namespace SelreDor.UI.Pages.SystemSetup
{
    public class Container : BaseContainer
    {
        /// <summary>
        /// Order matters: a step's position here is the number the setup service persists and
        /// OnInitialized reads back, e.g. TIME_SETTINGS_TITLE is step 1. The same array is also the
        /// Stepper's list of steps.
        /// </summary>
        private readonly string[] _steps = new[] {
            NetworkSettingsResource.NETWORK_SETTINGS_TITLE,
            TimeSettingsResource.TIME_SETTINGS_TITLE,
            SoftwareSelectionResource.DIVAR_IP_SYSTEM_MANAGER,
            SoftwareSelectionResource.OPERATION_MODE_INSTALLATION
        };

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private ISystemSetupService SystemSetupService { get; set; }
        [Inject]
        private INetworkSettingsService NetworkSettingsService { get; set; }

        /// <summary>
        /// Software picked in the current step's list; reset to null on every step change so a
        /// selection never carries into the next step.
        /// </summary>
        private SelectedSoftwareViewModel _selectedSoftware;
        /// <summary>
        /// True while a banner reports its notification as visible; it hides the alert container
        /// and is passed to SoftwareSelection.
        /// </summary>
        private bool _notificationEnabled;
        private bool _isInstalling;
        /// <summary>
        /// Connectivity flags written back by the NetworkStatus callbacks; the internet flag is
        /// handed back to it as PreviousInternetStatus on the next render.
        /// </summary>
        private bool _localNetworkConnected;
        private bool _internetConnected;
        private bool _availableSelreDorUpdate;

        private string _stepSelected;

        /// <summary>
        /// Registers the one hub this page uses, trimming the base URI's trailing slash before
        /// appending the hub's URL. BuildSetupContent looks the connection up by the same SOFTWARE
        /// key.
        /// </summary>
        protected override IDictionary<SignalR.Hubs, string> RegisterHubsURL()
        {
            return new Dictionary<SignalR.Hubs, string>
            {
                { SignalR.Hubs.SOFTWARE, NavigationManager.BaseUri.TrimEnd('/') + SignalR.Hubs.SOFTWARE.URL },
            };
        }

        /// <summary>
        /// Empty: no hub handlers are attached here; the SOFTWARE connection is only passed on to
        /// child components.
        /// </summary>
        protected override void RegisterListeners()
        {

        }

        protected override void OnInitialized()
        {
            // Assigns through the setter, so the restored step is saved again and the selection
            // cleared; e.g. CurrentStep 2 selects DIVAR_IP_SYSTEM_MANAGER. CurrentStep must be 0
            // to 3, or the array index throws.
            StepSelected = _steps[SystemSetupService.CurrentStep];
        }

        private void OnSoftwareChanged(SelectedSoftwareViewModel software)
        {
            _selectedSoftware = software;
        }
        
        /// <summary>
        /// Runs when OperationModeList reports a finished installation: clears the saved setup
        /// progress and the remembered network interface name. StepSelected is not changed, so the
        /// page stays on the last step.
        /// </summary>
        private void OnOperationModeInstalled()
        {
            SystemSetupService.CleanProgress();
            NetworkSettingsService.RemoveSelectedNetworkInterfaceName();
        }

        private string StepSelected
        {
            get
            {
                return _stepSelected;
            }
            // Every step change passes through here, whether it comes from the Stepper or from a
            // step's completion callback. The number saved is the title's position in _steps.
            set
            {
                _stepSelected = value;
                _selectedSoftware = null;
                SystemSetupService.SaveSetupCurrentStep((ushort)Array.IndexOf(_steps, _stepSelected));
            }
        }
        /// <summary>
        /// True for the last two steps, where NetworkStatus hides its local network indicator.
        /// Reads _stepSelected directly, so it needs OnInitialized to have set it before the first
        /// render.
        /// </summary>
        private bool _hideLocalNetworkIcon => (_stepSelected.Equals(SoftwareSelectionResource.DIVAR_IP_SYSTEM_MANAGER) ||
                                              _stepSelected.Equals(SoftwareSelectionResource.OPERATION_MODE_INSTALLATION));

        /// <summary>
        /// Rebuilt on every access, so each render passes the current flags. The callbacks take
        /// this component as receiver, so Blazor re-renders the page after they update the fields.
        /// </summary>
        private RenderFragment _networkStatus => builder =>
        {
            builder.OpenComponent<SelreDor.UI.NetworkSettings.Components.NetworkStatus>(0);
            builder.AddComponentParameter(1, "HideLocalNetwork", _hideLocalNetworkIcon);
            builder.AddComponentParameter(2, "LocalNetworkStatusObtained",
                EventCallback.Factory.Create<bool>(this, x => { _localNetworkConnected = x; }));
            builder.AddComponentParameter(3, "PreviousInternetStatus", _internetConnected);
            builder.AddComponentParameter(4, "InternetStatusObtained",
                EventCallback.Factory.Create<bool>(this, x => { _internetConnected = x; }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps the content in two cascading values: the NetworkStatus fragment, named
        /// NetworkStatus, and the unnamed bool for local connectivity, which receivers match by
        /// type. IsFixed stops change notifications for the outer value, but the fragment reads
        /// this component's fields when rendered, so it still shows current status.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<RenderFragment>>(0);
            builder.AddComponentParameter(1, "Value", _networkStatus);
            builder.AddComponentParameter(2, "Name", "NetworkStatus");
            builder.AddComponentParameter(3, "IsFixed", true);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(networkStatusContent =>
            {
                networkStatusContent.OpenComponent<CascadingValue<bool>>(5);
                networkStatusContent.AddComponentParameter(6, "Value", _localNetworkConnected);
                networkStatusContent.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildSetupContent);
                networkStatusContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildSetupContent(RenderTreeBuilder builder)
        {
            // Registered under SOFTWARE in RegisterHubsURL; shared by both banners and both
            // software lists below.
            HubConnection softwareHubConnection = _hubConnections[SignalR.Hubs.SOFTWARE];

            // At most one of the two banners renders, and only on the last two steps; each writes
            // its visibility into _notificationEnabled.
            if (SoftwareSelectionResource.DIVAR_IP_SYSTEM_MANAGER.Equals(StepSelected))
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "top-banner");
                builder.OpenComponent<SelreDor.UI.Pages.DIPDetails.Components.DipDetailsEventNotifier>(10);
                builder.AddComponentParameter(11, "SoftwareHubConnection", softwareHubConnection);
                builder.AddComponentParameter(12, "NotificationIsVisibleChanged",
                    EventCallback.Factory.Create<bool>(this, x => { _notificationEnabled = x; }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (SoftwareSelectionResource.OPERATION_MODE_INSTALLATION.Equals(StepSelected))
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "top-banner");
                builder.OpenComponent<SelreDor.UI.Pages.SystemSetup.Components.OperationModeEventNotifier>(15);
                builder.AddComponentParameter(16, "SoftwareHubConnection", softwareHubConnection);
                builder.AddComponentParameter(17, "NotificationIsVisibleChanged",
                    EventCallback.Factory.Create<bool>(this, x => { _notificationEnabled = x; }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(18, "div");
            // Bootstrap's d-none hides the alerts while a banner shows its notification, so the
            // two are not visible together.
            builder.AddAttribute(19, "class", _notificationEnabled ? "d-none" : "");
            builder.OpenComponent<SelreDor.UI.Components.Alerts.AlertContainer>(20);
            builder.CloseComponent();
            builder.CloseElement();

            // Writes a clicked step back through the StepSelected setter, which saves it.
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "pt-5");
            builder.OpenComponent<SelreDor.UI.Components.Steppers.Stepper>(24);
            builder.AddComponentParameter(25, "Steps", (IList<string>)_steps);
            builder.AddComponentParameter(26, "StepSelected", StepSelected);
            builder.AddComponentParameter(27, "StepSelectedChanged",
                EventCallback.Factory.Create<string>(this, value => { StepSelected = value; }));
            builder.CloseComponent();
            builder.CloseElement();

            // Only one step body renders. Completion callbacks advance the wizard from network
            // settings to time settings, then to system manager, then to operation mode
            // installation.
            if (NetworkSettingsResource.NETWORK_SETTINGS_TITLE.Equals(StepSelected))
            {
                builder.OpenComponent<SelreDor.UI.NetworkSettings.Container>(28);
                builder.AddComponentParameter(29, "SettingsApplied",
                    EventCallback.Factory.Create(this, () => { StepSelected = TimeSettingsResource.TIME_SETTINGS_TITLE; }));
                builder.AddComponentParameter(30, "LocalNetworkConnected", _localNetworkConnected);
                builder.CloseComponent();
            }
            else if (TimeSettingsResource.TIME_SETTINGS_TITLE.Equals(StepSelected))
            {
                builder.OpenComponent<SelreDor.UI.TimeSettings.Container>(31);
                builder.AddComponentParameter(32, "SettingsApplied",
                    EventCallback.Factory.Create(this, () => { StepSelected = SoftwareSelectionResource.DIVAR_IP_SYSTEM_MANAGER; }));
                builder.CloseComponent();
            }
            else if (SoftwareSelectionResource.DIVAR_IP_SYSTEM_MANAGER.Equals(StepSelected))
            {
                // PackagesList is limited to system manager packages and reports the selection,
                // install state and update availability back into this component's fields.
                builder.OpenComponent<SoftwareSelection>(33);
                builder.AddComponentParameter(34, "Type", SoftwareSelectionType.SystemManagerUpdate);
                builder.AddComponentParameter(35, "SelectedSoftware", _selectedSoftware);
                builder.AddComponentParameter(36, "EventNotificationVisible", _notificationEnabled);
                builder.AddComponentParameter(37, "IsInstalling", _isInstalling);
                builder.AddComponentParameter(38, "InstallationFinished",
                    EventCallback.Factory.Create(this, () => { StepSelected = SoftwareSelectionResource.OPERATION_MODE_INSTALLATION; }));
                builder.AddComponentParameter(39, "AvailableSelreDorNewVersions", _availableSelreDorUpdate);
                // Empty, because this step's notifier is already rendered in the top banner.
                builder.AddAttribute(40, "EventNotifier", (RenderFragment)(eventNotifier => { }));
                builder.AddAttribute(41, "SoftwareList", (RenderFragment)(softwareList =>
                {
                    softwareList.OpenComponent<SelreDor.UI.Pages.DIPDetails.Components.PackagesList>(42);
                    softwareList.AddComponentParameter(43, "SoftwareHubConnection", softwareHubConnection);
                    softwareList.AddComponentParameter(44, "SelectedItemChanged",
                        EventCallback.Factory.Create<SelectedSoftwareViewModel>(this, OnSoftwareChanged));
                    softwareList.AddComponentParameter(45, "IsInstallingChanged",
                        EventCallback.Factory.Create<bool>(this, x => { _isInstalling = x; }));
                    softwareList.AddComponentParameter(46, "PackagesMode",
                        SelreDor.UI.Pages.DIPDetails.Components.PackagesList.PackagesListMode.SystemManagerOnly);
                    softwareList.AddComponentParameter(47, "AvailableSelreDorUpdateChanged",
                        EventCallback.Factory.Create<bool>(this, x => { _availableSelreDorUpdate = x; }));
                    softwareList.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else if (SoftwareSelectionResource.OPERATION_MODE_INSTALLATION.Equals(StepSelected))
            {
                // This step gets no InstallationFinished callback. Completion arrives as
                // OperationModeInstalled from OperationModeList, which clears saved progress
                // instead of moving to another step.
                builder.OpenComponent<SoftwareSelection>(48);
                builder.AddComponentParameter(49, "Type", SoftwareSelectionType.OperationMode);
                builder.AddComponentParameter(50, "SelectedSoftware", _selectedSoftware);
                builder.AddComponentParameter(51, "EventNotificationVisible", _notificationEnabled);
                builder.AddComponentParameter(52, "IsInstalling", _isInstalling);
                builder.AddAttribute(53, "EventNotifier", (RenderFragment)(eventNotifier => { }));
                builder.AddAttribute(54, "SoftwareList", (RenderFragment)(softwareList =>
                {
                    softwareList.OpenComponent<SelreDor.UI.Pages.SystemSetup.Components.OperationModeList>(55);
                    softwareList.AddComponentParameter(56, "SoftwareHubConnection", softwareHubConnection);
                    softwareList.AddComponentParameter(57, "SelectedItemChanged",
                        EventCallback.Factory.Create<SelectedSoftwareViewModel>(this, OnSoftwareChanged));
                    softwareList.AddComponentParameter(58, "OperationModeInstalled",
                        EventCallback.Factory.Create(this, OnOperationModeInstalled));
                    softwareList.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
