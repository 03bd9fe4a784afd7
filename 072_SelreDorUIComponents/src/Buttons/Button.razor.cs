using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Buttons;

/// <summary>
/// A text button; while Disabled it takes no clicks, and Loading adds a spinner after the text.
/// </summary>
public partial class Button : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public ButtonType Type { get; set; } = ButtonType.Primary;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool Loading { get; set; }

    [Parameter]
    public EventCallback OnClicked { get; set; }

    public enum ButtonType
    {
        Primary,
        Secondary
    }
}
