/*
 * Operation-mode selection page that fills a SoftwareSelection shell with two fragments, an event
 * notifier and a mode list, and gives both the software hub connection. The chosen mode and the
 * notifier's visibility live in fields that the children update through callbacks. Because those
 * callbacks are created with this component as receiver, Blazor re-renders it afterwards, and the
 * new values flow back into SoftwareSelection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Pages.OperationMode.Components;
using SelreDor.UI.Shared;
using SelreDor.UI.SignalR;

namespace SelreDor.UI.Pages.OperationMode;

public class Container : BaseContainer
{
    /// <summary>
    /// Null until the list reports a selection.
    /// </summary>
    SelectedSoftwareViewModel? _selectedOperationMode;
    /// <summary>
    /// False until the notifier reports that it is visible.
    /// </summary>
    bool _notificationEnabled;
    
    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;

    protected override IDictionary<Hubs, string> RegisterHubsURL()
    {
        var hubsURL = new Dictionary<Hubs, string>
        {
            {Hubs.SOFTWARE, NavigationManager.BaseUri.TrimEnd('/') + Hubs.SOFTWARE.URL}
        };

        return hubsURL;
    }
    /// <summary>
    /// No hub handlers are registered here; the connection is passed down to the child components
    /// instead.
    /// </summary>
    protected override void RegisterListeners()
    {
    }

    private void OnOperationModeChanged(SelectedSoftwareViewModel operationMode)
    {
        _selectedOperationMode = operationMode;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SoftwareSelection>(0);
        builder.AddComponentParameter(1, "Type", SoftwareSelectionType.OperationMode);
        builder.AddComponentParameter(2, "SelectedSoftware", _selectedOperationMode);
        builder.AddComponentParameter(3, "EventNotificationVisible", _notificationEnabled);
        builder.AddAttribute(4, "EventNotifier", (RenderFragment)(notifierBuilder =>
        {
            notifierBuilder.OpenComponent<OperationModeEventNotifier>(5);
            // The connection is looked up when the fragment renders, so it must already be stored
            // under SOFTWARE by then.
            notifierBuilder.AddComponentParameter(6, "SoftwareHubConnection", _hubConnections[Hubs.SOFTWARE]);
            notifierBuilder.AddComponentParameter(7, "NotificationIsVisibleChanged",
                EventCallback.Factory.Create<bool>(this, (bool isVisible) => { _notificationEnabled = isVisible; }));
            notifierBuilder.CloseComponent();
        }));
        builder.AddAttribute(8, "SoftwareList", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenComponent<OperationModeList>(9);
            listBuilder.AddComponentParameter(10, "SoftwareHubConnection", _hubConnections[Hubs.SOFTWARE]);
            listBuilder.AddComponentParameter(11, "SelectedItemChanged",
                EventCallback.Factory.Create<SelectedSoftwareViewModel>(this, OnOperationModeChanged));
            listBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
