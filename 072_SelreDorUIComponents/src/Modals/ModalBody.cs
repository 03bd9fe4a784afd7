/*
 * Renders a modal body inside a scrollable div: an optional bold title, optional plain text with
 * its line breaks kept, and then any child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net;
using System.Text.RegularExpressions;

namespace SelreDor.UI.Components.Modals;

public class ModalBody : ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Content { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-body overflow-auto px-4 pt-4");

        // Blank or whitespace-only titles and contents are skipped entirely rather than rendered
        // as empty paragraphs.
        if (!string.IsNullOrWhiteSpace(this.Title))
        {
            builder.OpenElement(2, "p");
            builder.AddAttribute(3, "class", "fw-bold modal-content-title lh-base");
            // AddContent encodes the title, so any markup in it shows as text.
            builder.AddContent(4, this.Title);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(this.Content))
        {
            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "lh-base");
            // Encodes the text first and then turns \r\n, \n or \r into breaks, so markup shows as
            // text. For example, "a<b\nc" becomes "a&lt;b<br />c".
            builder.AddContent(7, (MarkupString)Regex.Replace(WebUtility.HtmlEncode(this.Content), @"\r?\n|\r", "<br />"));
            builder.CloseElement();
        }

        // Child content renders after the title and text, inside the same scrollable body.
        builder.AddContent(8, this.ChildContent);
        builder.CloseElement();
    }
}
