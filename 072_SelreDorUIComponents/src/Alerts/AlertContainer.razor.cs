/*
 * Renders one alert banner driven by events from the concrete alert service. A show event stores
 * the message, style and icon and asks for a render, while a hide event or the timer's expiry
 * clears them. Handlers are attached at initialization and detached on disposal, along with the
 * timer. Each change in visibility is also reported through AlertVisibilityChanged, and since
 * timer events arrive off the renderer's context, both the render and the callback go through
 * InvokeAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Timers;

namespace SelreDor.UI.Components.Alerts;

public class AlertContainer : ComponentBase, IDisposable
{
    [Inject]
    private IAlertService Service { get; set; }

    [Parameter]
    public EventCallback<bool> AlertVisibilityChanged { get; set; }

    private string _message;

    private Icon _icon = Icon.NONE;

    private Style _style = Style.NONE;

    private bool _showAlert;

    private System.Timers.Timer _timer;

    private AlertService _alertService;

    protected override void OnInitialized()
    {
        // Only the concrete service exposes the show and hide events, so any other implementation
        // leaves the container unsubscribed and it never shows anything.
        if (Service is not AlertService service)
        {
            return;
        }

        _alertService = service;

        // Removing before adding keeps exactly one handler of each kind attached if initialization
        // runs again.
        _alertService.OnShow -= OnShowAlert;
        _alertService.OnHide -= OnHideAlert;

        _alertService.OnShow += OnShowAlert;
        _alertService.OnHide += OnHideAlert;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders nothing while hidden, and a new show replaces the current banner instead of
        // stacking.
        if (!_showAlert)
        {
            return;
        }

        builder.OpenComponent<Alert>(0);
        builder.AddComponentParameter(1, "Id", "alert-container-banner");
        builder.AddComponentParameter(2, "Closable", false);
        builder.AddComponentParameter(3, "Icon", (string)_icon);
        builder.AddComponentParameter(4, "Message", _message);
        builder.AddComponentParameter(5, "Style", _style);
        builder.CloseComponent();
    }

    private void OnTimeElapsed(object sender, ElapsedEventArgs e) => HideBanner();

    private void OnHideAlert(string message)
    {
        if (!_showAlert)
        {
            return;
        }

        // A blank message, as sent by the parameterless Hide, closes any banner; otherwise only
        // the banner showing that exact text closes.
        if (string.IsNullOrWhiteSpace(message) || _message?.Equals(message) == true)
        {
            HideBanner();
        }
    }

    private void OnShowAlert(string message, Style style, Icon icon, TimeSpan? timeout)
    {
        _showAlert = true;
        _icon = icon;
        _style = style;
        _message = message;

        InvokeAsync(() => AlertVisibilityChanged.InvokeAsync(true));
        InvokeAsync(StateHasChanged);

        // An untimed alert stops any running countdown, so an earlier timed alert cannot hide it.
        if (!timeout.HasValue)
        {
            _timer?.Stop();
            return;
        }

        // The timer is created once and its handler is swapped so it stays attached only once;
        // stop then start restarts the countdown.
        _timer ??= new System.Timers.Timer(timeout.Value.TotalMilliseconds);

        _timer.Elapsed -= OnTimeElapsed;
        _timer.Elapsed += OnTimeElapsed;

        _timer?.Stop();
        _timer?.Start();
    }

    private void HideBanner()
    {
        _timer?.Stop();

        _showAlert = false;
        _icon = Icon.NONE;
        _style = Style.NONE;
        _message = null;

        InvokeAsync(() => AlertVisibilityChanged.InvokeAsync(false));
        InvokeAsync(StateHasChanged);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Cleanup is managed only: detaching the handlers means the service and the timer no
        // longer reference this component.
        if (!disposing)
        {
            return;
        }

        if (_timer != null)
        {
            _timer.Elapsed -= OnTimeElapsed;
        }

        if (_alertService != null)
        {
            _alertService.OnShow -= OnShowAlert;
            _alertService.OnHide -= OnHideAlert;
        }

        _timer?.Dispose();
        _timer = null;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
