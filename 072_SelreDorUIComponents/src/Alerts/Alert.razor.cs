using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Alerts;

/// <summary>
/// A banner with an icon and a message, coloured by Style; Closable adds a close button that
/// raises CloseButtonClicked.
/// </summary>
public partial class Alert : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string Message { get; set; } = string.Empty;

    [Parameter]
    public string Icon { get; set; } = string.Empty;

    [Parameter]
    public Style Style { get; set; } = Style.NONE;

    [Parameter]
    public bool Closable { get; set; } = true;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public EventCallback CloseButtonClicked { get; set; }
}
