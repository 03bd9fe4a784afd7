/*
 * Immutable record pairing a notification's type with its message text.
 */
using System;
namespace SelreDor.UI.ViewModels.EventNotifier
{
    public sealed record NotificationParameter(NotificationType Type, string Message);
}
