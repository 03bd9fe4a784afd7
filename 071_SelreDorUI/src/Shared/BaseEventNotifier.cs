/*
 * Base Blazor component that shows one dismissible alert at a time for drive and network-interface
 * events. Drive found and lost messages arrive as SignalR calls on the software hub connection,
 * and the active network interface count arrives on the component bus; both are wired up when a
 * new connection parameter arrives. Timed notifications close when a shared timer elapses, while
 * permanent ones stay until the close button or a matching close request. Each change from hidden
 * to visible and each close is reported through NotificationIsVisibleChanged, and subclasses add
 * their own hub listeners.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Foundation.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Features.DrivesScanning.DTOs;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Configuration;
using SelreDor.UI.ViewModels.EventNotifier;
using SelreDor.UI.Resources;
using System.Text;
using Serilog;
using SelreDor.UI.Akka.Features.NetworkInterfaces.Messages.Events;

namespace SelreDor.UI.Shared
{
    public abstract class BaseEventNotifier : ComponentBase, IDisposable
    {
        [Inject]
        private IOptions<NotificationOptions> Options { get; set; }

        [Inject]
        private IComponentBus Bus { get; set; }

        [Parameter, EditorRequired]
        public HubConnection SoftwareHubConnection { get; set; }

        [Parameter]
        public EventCallback<bool> NotificationIsVisibleChanged { get; set; }

        /// <summary>
        /// One timer serves all timed notifications; restarting it on each new message means only
        /// the latest message's countdown counts.
        /// </summary>
        private System.Timers.Timer _disappear;

        private string _message;
        private string _icon;
        private Style _style;
        private bool _show;

        private readonly NotificationParameter _noNetworkInterfacesNotification = new(NotificationType.ERROR, EventNotifierResource.Lbl_NoNetworkInterfaces);

        protected BaseEventNotifier() : base()
        {
        }

        /// <summary>
        /// The duration is held in a short, whose maximum is 32767, so 30000 fits but nothing much
        /// above 32.7 seconds can be configured.
        /// </summary>
        private const short DEFAULT_DURATION_MS = 30000;

        private bool _disposed;

        private HubConnection _registeredConnection;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            short duration = DEFAULT_DURATION_MS;

            // A missing options value, or a zero or negative duration, falls back to the 30 second
            // default.
            if (Options is not null && Options.Value is not null && Options.Value.DurationInMiliseconds > 0)
            {
                duration = Options.Value.DurationInMiliseconds;
            }

            _disappear = new System.Timers.Timer(duration);
            _disappear.Elapsed += OnTimedToCloseNotification;

            // Starts hidden and tells the parent that no notification is visible.
            CloseNotification();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Comparing by reference keeps a re-render with the same connection from registering
            // its handlers a second time.
            if (SoftwareHubConnection is not null && !ReferenceEquals(SoftwareHubConnection, _registeredConnection))
            {
                _registeredConnection = SoftwareHubConnection;
                // Intercept notifications of drives from the hub
                RegisterListeners();
                // Subscribes to the bus and hub events once for each non-null connection that is
                // set.
                RegisterBaseListeners();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While hidden, the component renders nothing at all.
            if (!_show)
            {
                return;
            }

            builder.OpenComponent<Alert>(0);
            builder.AddComponentParameter(1, "Id", "event-notifier-alert");
            builder.AddComponentParameter(2, "Message", _message);
            builder.AddComponentParameter(3, "Icon", _icon);
            builder.AddComponentParameter(4, "Style", _style);
            builder.AddComponentParameter(5, "Closable", true);
            builder.AddComponentParameter(6, "CloseButtonClicked", EventCallback.Factory.Create(this, (Action)CloseNotification));
            builder.CloseComponent();
        }

        protected internal void ShowNotificationWithTimeout(NotificationParameter parameter)
        {
            if (parameter is null || _disposed)
            {
                return;
            }

            // Stopping before starting resets the countdown, so a new message gets the full
            // duration even if the previous one was nearly due to close.
            _disappear.Stop();
            _disappear.Start();

            ShowNotification(parameter);
        }

        protected internal void ShowPermanentNotification(NotificationParameter parameter)
        {
            // Stopping the timer keeps an earlier timed message's countdown from closing this one.
            _disappear.Stop();

            ShowNotification(parameter);
        }

        private void ShowNotification(NotificationParameter parameter)
        {
            _message = parameter.Message;
            _icon = parameter.Type.Icon;
            _style = parameter.Type.Style;

            // The parent is told only on the change from hidden to visible; replacing a message
            // that is already shown does not raise the callback again.
            if (!_show)
            {
                _show = true;

                InvokeAsync(async () => await NotificationIsVisibleChanged.InvokeAsync(true));
            }

            InvokeAsync(StateHasChanged);
        }

        private void CloseNotification()
        {
            _disappear.Stop();
            _show = false;

            InvokeAsync(async () => await NotificationIsVisibleChanged.InvokeAsync(false));
            InvokeAsync(StateHasChanged);
        }

        public void CloseNotification(NotificationParameter parameter)
        {
            // Closes only when the shown alert matches the given parameter; fields that are still
            // blank are not compared, and nothing happens while hidden. For example, if the
            // no-network error is replaced by a drives-found message, a later call with the
            // no-network parameter finds a different message and leaves the drives message shown.
            if ((!string.IsNullOrWhiteSpace(_message) && !_message.Equals(parameter.Message))
                || (!string.IsNullOrWhiteSpace(_icon) && !_icon.Equals(parameter.Type.Icon))
                || (!string.IsNullOrWhiteSpace(_style?.ToString()) && !_style.Equals(parameter.Type.Style))
                || !_show)
            {
                return;
            }

            CloseNotification();
        }

        private void OnTimedToCloseNotification(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The timer raises Elapsed on a thread-pool thread, so the close is marshalled onto
            // the renderer's context.
            InvokeAsync(() =>
            {
                CloseNotification();
                StateHasChanged();
            });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Only an explicit Dispose call releases the timer and the bus subscription.
            if (!disposing)
            {
                return;
            }

            _disappear.Elapsed -= OnTimedToCloseNotification;
            _disappear?.Dispose();

            Bus.Unsubscribe<ActiveNetworkInterfacesFound>(HandleNetworkInterfaces);

            _disposed = true;
        }

        protected abstract void RegisterListeners();

        private void RegisterBaseListeners()
        {
            Bus.Subscribe<ActiveNetworkInterfacesFound>(HandleNetworkInterfaces);

            SoftwareHubConnection.On<IEnumerable<DriveDetails>>("OnDrivesFoundNotification", HandleDrivesFoundNotification);
            SoftwareHubConnection.On<IEnumerable<DriveDetails>>("OnDrivesLostNotification", HandleDrivesLostNotification);
        }

        internal void HandleNetworkInterfaces(ActiveNetworkInterfacesFound networkInterfaces)
        {
            // Zero active interfaces shows a permanent error; any other count clears that error,
            // but only if it is the alert on screen.
            if (0.Equals(networkInterfaces.NumberActiveNetworkInterfaces))
            {
                ShowPermanentNotification(_noNetworkInterfacesNotification);

                return;
            }

            CloseNotification(_noNetworkInterfacesNotification);
        }

        internal void HandleDrivesFoundNotification(IEnumerable<DriveDetails> drives)
        {
            // The message is the resource label followed by each drive name after a space: drives
            // named A and B give the label followed by " A B".
            StringBuilder notification = new StringBuilder
            (
                EventNotifierResource.Lbl_NewDriversDetected
            );

            drives.ForEach(drive =>
            {
                notification.Append($" {drive.Name}");
            });

            ShowNotificationWithTimeout(new NotificationParameter
            (
                NotificationType.SUCCESS, 
                notification.ToString()
            ));
        }

        internal void HandleDrivesLostNotification(IEnumerable<DriveDetails> drives)
        {
            // Built the same way as the found message, but shown as a timed warning.
            StringBuilder notification = new StringBuilder
            (
                EventNotifierResource.Lbl_DrivesLost
            );

            drives.ForEach(drive =>
            {
                notification.Append($" {drive.Name}");
            });

            ShowNotificationWithTimeout(new NotificationParameter
            (
                NotificationType.WARNING,
                notification.ToString()
            ));
        }

    }
}
