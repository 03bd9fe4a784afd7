using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Tooltips;

/// <summary>
/// Shows Text beside its content while the pointer is over it (see the stylesheet); an empty Text
/// shows no tooltip.
/// </summary>
public partial class Tooltip : ComponentBase
{
    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public TooltipPosition Position { get; set; } = TooltipPosition.Top;

    [Parameter]
    public TooltipDirection Direction { get; set; } = TooltipDirection.Right;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    public enum TooltipPosition
    {
        Top
    }

    public enum TooltipDirection
    {
        Right,
        Left
    }
}
