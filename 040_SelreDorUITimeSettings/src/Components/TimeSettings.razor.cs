/*
 * Wires a time settings view into its cascaded container. On init it subscribes to the container's
 * next-button event and the view model's change event, and re-renders on each change. On dispose
 * it detaches both handlers and disposes the view model.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using static SelreDor.UI.Components.Inputs.InputDate;
using SelreDor.UI.TimeSettings.ViewModels;

namespace SelreDor.UI.TimeSettings.Components;

public partial class TimeSettings : IDisposable
{
    [CascadingParameter] public required ITimeSettingsContainer Container { get; set; }

    [CascadingParameter] public EventCallback SettingsApplied { get; set; }

    [Inject] private ITimeSettingsViewModel ViewModel { get; set; } = null!;

    private bool _isAlreadySynced => ViewModel.LastSync.HasValue && !ViewModel.Loading;

    /// <summary>
    /// A short time pattern containing 'H', such as "HH:mm", picks 24-hour input, while "h:mm tt"
    /// picks 12-hour input.
    /// </summary>
    private TimeFormat _timeFormat => CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains('H')
        ? TimeFormat.TwentyFour
        : TimeFormat.Twelve;

    protected override void OnInitialized()
    {
        Container.NextButtonClicked += Container_NextButtonClicked;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object? sender, EventArgs x)
        => InvokeAsync(StateHasChanged);

    private void Container_NextButtonClicked(object? sender, EventArgs x)
    {
        // Advancing is blocked while a sync or auto-time update is running.
        if (ViewModel.Loading)
        {
            return;
        }

        SettingsApplied.InvokeAsync();
    }

    private void OnInputDateOpened() => ViewModel.ResetDateTime();

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        Container.NextButtonClicked -= Container_NextButtonClicked;
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        ViewModel.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
