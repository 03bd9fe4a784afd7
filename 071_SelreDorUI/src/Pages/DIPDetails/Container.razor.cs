/*
 * Body of the DIP details page. It registers a single software hub URL with BaseContainer, then
 * renders an alert container and a SoftwareSelection. The notifier slot of the SoftwareSelection
 * is filled with DipDetailsEventNotifier and its list slot with PackagesList, and both receive the
 * same software hub connection. Callbacks from these children write into this component's fields,
 * namely the selected package, the notification and alert visibility and the installing flag.
 * Those fields then drive CSS classes and SoftwareSelection parameters on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using SelreDor.UI.Akka.Features.Installation.Actors;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Shared;
using SelreDor.UI.SignalR;
using System.Collections.Generic;

namespace SelreDor.UI.Pages.DIPDetails
{
    public class Container : BaseContainer
    {
        private SelectedSoftwareViewModel _selectedSoftwarePackage;
        private bool _notificationEnabled;
        private bool _alertContainerVisible;
        private bool _isInstalling;

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        protected override IDictionary<Hubs, string> RegisterHubsURL()
        {
            // The trailing slash is trimmed from the base URI so that, if the hub path starts with
            // one, the joined URL has a single separator.
            return new Dictionary<Hubs, string>
            {
                { Hubs.SOFTWARE, NavigationManager.BaseUri.TrimEnd('/') + Hubs.SOFTWARE.URL }
            };
        }

        /// <summary>
        /// Nothing is subscribed here; the child notifier and the packages list attach their own
        /// handlers to the shared connection.
        /// </summary>
        protected override void RegisterListeners() { }

        private void OnSoftwarePackageChanged(SelectedSoftwareViewModel softwarePackage)
        {
            _selectedSoftwarePackage = softwarePackage;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // While an event notification is visible, the alert container is hidden with d-none
            // but stays in the render tree.
            builder.AddAttribute(1, "class", _notificationEnabled ? "d-none" : "");
            builder.OpenComponent<AlertContainer>(2);
            // Passing this as the callback receiver makes Blazor re-render this component after
            // the callback runs, so the class attributes pick up the new visibility.
            builder.AddComponentParameter(3, "AlertVisibilityChanged", EventCallback.Factory.Create<bool>(this, visible =>
            {
                _alertContainerVisible = visible;
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(5, "div");
            // Top padding is added only when neither a notification nor an alert is showing.
            builder.AddAttribute(6, "class", _notificationEnabled || _alertContainerVisible ? "" : "pt-5");
            builder.OpenComponent<SoftwareSelection>(7);
            builder.AddComponentParameter(8, "Type", SoftwareSelectionType.SoftwarePackages);
            builder.AddComponentParameter(9, "SelectedSoftware", _selectedSoftwarePackage);
            builder.AddComponentParameter(10, "EventNotificationVisible", _notificationEnabled);
            builder.AddComponentParameter(11, "IsInstalling", _isInstalling);
            builder.AddAttribute(12, "EventNotifier", (RenderFragment)(notifier =>
            {
                notifier.OpenComponent<Components.DipDetailsEventNotifier>(13);
                // Indexing by SOFTWARE depends on the base class having a connection for the
                // single hub registered in RegisterHubsURL.
                notifier.AddComponentParameter(14, "SoftwareHubConnection", _hubConnections[Hubs.SOFTWARE]);
                notifier.AddComponentParameter(15, "NotificationIsVisibleChanged", EventCallback.Factory.Create<bool>(this, visible =>
                {
                    _notificationEnabled = visible;
                }));
                notifier.CloseComponent();
            }));
            builder.AddAttribute(16, "SoftwareList", (RenderFragment)(list =>
            {
                list.OpenComponent<Components.PackagesList>(17);
                list.AddComponentParameter(18, "SoftwareHubConnection", _hubConnections[Hubs.SOFTWARE]);
                // A selection made in the list flows back through the field into the
                // SelectedSoftware parameter above.
                list.AddComponentParameter(19, "SelectedItemChanged", EventCallback.Factory.Create<SelectedSoftwareViewModel>(this, OnSoftwarePackageChanged));
                list.AddComponentParameter(20, "IsInstallingChanged", EventCallback.Factory.Create<bool>(this, installing =>
                {
                    // The installing state reported by the list is forwarded to SoftwareSelection
                    // as IsInstalling on the next render.
                    _isInstalling = installing;
                }));
                list.AddComponentParameter(21, "PackagesMode", Components.PackagesList.PackagesListMode.All);
                list.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
