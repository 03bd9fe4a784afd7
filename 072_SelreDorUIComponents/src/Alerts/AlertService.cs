/*
 * Raises the show and hide events that an alert container listens to. Each show method fixes the
 * style and icon, the timed variants add a five-second timeout, and the others pass none. With no
 * subscriber, every call does nothing.
 */
using System;

namespace SelreDor.UI.Components.Alerts;

internal sealed class AlertService : IAlertService
{
    internal event Action<string, Style, Icon, TimeSpan?> OnShow;

    internal event Action<string> OnHide;

    private readonly TimeSpan _timeout = TimeSpan.FromSeconds(5);

    public void ShowWarning(string message) => OnShow?.Invoke(message, Style.WARNING, Icon.WARNING, null);

    public void ShowTimedWarning(string message) => OnShow?.Invoke(message, Style.WARNING, Icon.WARNING, _timeout);

    public void ShowSuccess(string message) => OnShow?.Invoke(message, Style.SUCCESS, Icon.SUCCESS, null);

    public void ShowTimedSuccess(string message) => OnShow?.Invoke(message, Style.SUCCESS, Icon.SUCCESS, _timeout);

    public void Hide(string message) => OnHide?.Invoke(message);

    /// <summary>
    /// Null tells the listener to close whatever banner is shown.
    /// </summary>
    public void Hide() => OnHide?.Invoke(null);

    public void ShowError(string message) => OnShow?.Invoke(message, Style.ERROR, Icon.ERROR, null);

    public void ShowInfo(string message) => OnShow?.Invoke(message, Style.INFO, Icon.INFO, null);
}
