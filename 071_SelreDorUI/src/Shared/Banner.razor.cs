/*
 * Renders a dismissable-style alert box by hand with a RenderTreeBuilder. Four init-only
 * parameters supply the id, alert style suffix, icon and message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SelreDor.UI.Shared
{
    public class Banner : ComponentBase
    {
        [Parameter]
        public string Message { get; init; }

        [Parameter]
        public string Icon { get; init; }

        [Parameter]
        public string Style { get; init; }

        [Parameter]
        public string Id { get; init; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", this.Id);
            // Style becomes a suffix, so "warning" yields class "alert alert-warning show".
            __builder.AddAttribute(2, "class", "alert alert-" + this.Style + " show");
            __builder.AddAttribute(3, "role", "alert");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "wrapper");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "notify-icon");
            // Sequence numbers must stay fixed and increasing so Blazor can diff renders. The
            // nested component's attributes continue that same numbering.
            __builder.OpenComponent<global::Radzen.Blazor.RadzenIcon>(8);
            __builder.AddAttribute(9, "Icon", this.Icon); 
            __builder.AddAttribute(10, "class", "alert-icon");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n        ");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "notify-content");
            // Casting to MarkupString makes Message render as raw HTML instead of encoded text.
            __builder.AddContent(14, (MarkupString)this.Message);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
