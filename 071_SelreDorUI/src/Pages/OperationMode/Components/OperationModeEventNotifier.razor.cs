/*
 * Notifier for the operation-mode page that listens for no hub messages.
 */
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.OperationMode.Components;

public class OperationModeEventNotifier : BaseEventNotifier
{
    protected override void RegisterListeners()
    {
    }
}
