/*
 * Layout that re-reads EULA acceptance from the injected service each time parameters are set,
 * keeping the result for rendering.
 */
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Pages.Index.Services;

namespace SelreDor.UI.Layout;

public partial class MainLayout : LayoutComponentBase
{
    [Inject] IEulaAcceptanceService _eulaService { get; set; }
    private bool _eulaAccepted;

    protected override void OnParametersSet()
    {
        this._eulaAccepted = this._eulaService.IsEulaAccepted();
    }
}
