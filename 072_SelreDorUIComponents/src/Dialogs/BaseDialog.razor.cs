using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Dialogs;

/// <summary>
/// A dialog box that is not modal: the page stays usable, and its close button raises
/// CloseButtonClicked.
/// </summary>
public partial class BaseDialog : ComponentBase
{
    [Parameter, EditorRequired]
    public string Id { get; set; } = string.Empty;

    [Parameter]
    public EventCallback CloseButtonClicked { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
}
