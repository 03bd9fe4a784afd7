/*
 * Computes what a circular progress indicator draws with: a clamped percentage, the stroke dash
 * offset for a circle of radius 45, and a pixel size.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Loadings;
public partial class CircularLoading : ComponentBase
{
    [Parameter]
    public string Id { get; set; } = "circular-loading";

    [Parameter]
    public int Value { get; set; }

    [Parameter]
    public bool Indeterminate { get; set; }

    [Parameter]
    public CircularLoadingSize Size { get; set; }

    private const int CIRCLE_RADIUS = 45;
    private static double _circleCircumference => 2 * Math.PI * CIRCLE_RADIUS;

    private int ClampedValue => Indeterminate ? 25 : Math.Clamp(Value, 0, 100);
    /// <summary>
    /// The offset shrinks as progress grows; with Value 40 it is about 282.74 - 113.10 = 169.65.
    /// </summary>
    private double CalculateDashOffset => _circleCircumference - (_circleCircumference * ClampedValue / 100);

    private string _size => this.Size switch
    {
        CircularLoadingSize.ExtraSmall => "24px",
        CircularLoadingSize.Small => "36px",
        CircularLoadingSize.Medium => "44px",
        _ => "44px"
    };
}
