/*
 * Renders a small circular progress bar, with its numeric label hidden, inside a tooltip showing
 * the progress text. Clicks on the wrapping div call the parent's OnClicked callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using SelreDor.UI.Components.Tooltips;
using SelreDor.UI.Resources;
using Tooltip = SelreDor.UI.Components.Tooltips.Tooltip;

namespace SelreDor.UI.Pages.DIPDetails.Components
{
    public class InstallationCircularProgress : ComponentBase
    {
        /// <summary>
        /// Passed unchanged to the progress bar's Value on each render; no clamping happens here.
        /// </summary>
        [Parameter] public double Value { get; set; }
        [Parameter] public EventCallback OnClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so Blazor's diffing can match frames between
            // renders; keep them unique and in order within this method.
            builder.OpenComponent<Tooltip>(0);
            builder.AddComponentParameter(1, "Text", PackagesListResource.PROGRESS_TOOLTIP);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "div");
                // Adapts the parameterless OnClicked to the DOM click event; the mouse event
                // arguments are ignored.
                content.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
                content.AddAttribute(5, "class", "position-relative d-inline-flex align-middle");

                content.OpenComponent<RadzenProgressBarCircular>(6);
                content.AddComponentParameter(7, "ShowValue", false);
                content.AddComponentParameter(8, "Size", ProgressBarCircularSize.Small);
                content.AddComponentParameter(9, "ProgressBarStyle", ProgressBarStyle.Primary);
                content.AddComponentParameter(10, "Value", Value);
                content.AddComponentParameter(11, "role", "button");
                content.AddComponentParameter(12, "style", "width: 26px; height: 26px");
                content.CloseComponent();

                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
