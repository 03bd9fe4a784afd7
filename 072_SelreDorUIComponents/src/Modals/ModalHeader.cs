/*
 * Holds header settings: title, CSS class, close button flag and child content; Parent is the
 * BaseModal cascaded around the dialog's content.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Modals;

public partial class ModalHeader : ComponentBase
{
    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string Title { get; set; } = default!;

    [Parameter]
    public bool ShowCloseButton { get; set; } = true;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [CascadingParameter]
    public required BaseModal Parent { get; set; }
}
