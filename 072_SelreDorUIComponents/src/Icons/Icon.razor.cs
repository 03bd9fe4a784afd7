using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Icons;

/// <summary>
/// Draws one icon by its name (see SelreDor.UI.Components.Icon).
/// </summary>
public partial class Icon : ComponentBase
{
    [Parameter]
    public string IconName { get; set; } = string.Empty;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string? Id { get; set; }
}
