using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Buttons;

/// <summary>
/// A button that shows only an icon, given by its name.
/// </summary>
public partial class ButtonIcon : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string Icon { get; set; } = string.Empty;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public EventCallback OnClicked { get; set; }
}
