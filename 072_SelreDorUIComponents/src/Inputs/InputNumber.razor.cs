using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Inputs;

/// <summary>
/// A whole-number box. An entry outside MinNumber..MaxNumber is brought to the nearest bound, and
/// one that is no number keeps the previous value.
/// </summary>
public partial class InputNumber : ComponentBase
{
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public int Value { get; set; }

    [Parameter]
    public EventCallback<int> ValueChanged { get; set; }

    [Parameter]
    public int? MinNumber { get; set; }

    [Parameter]
    public int? MaxNumber { get; set; }

    private Task OnChange(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out var number))
        {
            if (MinNumber.HasValue && number < MinNumber.Value) number = MinNumber.Value;
            if (MaxNumber.HasValue && number > MaxNumber.Value) number = MaxNumber.Value;
            Value = number;
        }

        return ValueChanged.InvokeAsync(Value);
    }
}
