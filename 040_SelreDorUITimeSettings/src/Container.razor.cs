/*
 * Hosts the time settings step with a cascaded network-status fragment, a required SettingsApplied
 * callback and the next-button event.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.TimeSettings;

public partial class Container : ITimeSettingsContainer
{
    [CascadingParameter(Name = nameof(NetworkStatus))] public required RenderFragment NetworkStatus { get; set; }

    [Parameter] [EditorRequired] public EventCallback SettingsApplied { get; set; }

    public event EventHandler? NextButtonClicked;
}
