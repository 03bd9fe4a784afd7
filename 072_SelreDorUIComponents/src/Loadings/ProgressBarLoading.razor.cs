using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Loadings;

/// <summary>
/// A horizontal progress bar. Value is a percentage, clamped to 0..100; Indeterminate shows a
/// moving bar without a value.
/// </summary>
public partial class ProgressBarLoading : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public int Value { get; set; }

    [Parameter]
    public string Unit { get; set; } = string.Empty;

    [Parameter]
    public bool Indeterminate { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;

    private int ClampedValue => Math.Clamp(Value, 0, 100);
}
