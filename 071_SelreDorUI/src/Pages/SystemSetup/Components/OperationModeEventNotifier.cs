/*
 * Overrides RegisterListeners with an empty body, so this notifier adds no listeners of its own.
 */
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.SystemSetup.Components
{
    public class OperationModeEventNotifier : BaseEventNotifier
    {
        protected override void RegisterListeners()
        {
            
        }
    }
}
