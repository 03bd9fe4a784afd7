/*
 * Holds the parameters of a button component: its text, loading and disabled flags, a click
 * callback and optional tooltip text. Four are marked EditorRequired, so the Razor editor warns
 * when a caller leaves them out.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Shared
{
    public partial class LoadingButton : ComponentBase
    {
        private bool _showToolTip;

        [Parameter, EditorRequired]
        public string ButtonText { get; set; }

        [Parameter, EditorRequired]
        public bool IsLoading { get; set; }

        [Parameter, EditorRequired]
        public EventCallback OnClick { get; set; }

        [Parameter, EditorRequired]
        public bool Disabled { get; set; }

        [Parameter]
        public string TooltipText { get; set; }
    }
}
