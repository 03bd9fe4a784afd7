/*
 * A labelled checkbox that sends its new state back to the parent through ValueChanged, for
 * two-way binding.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Inputs;

public partial class InputCheckbox : ComponentBase
{
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    private Task OnChange(ChangeEventArgs e)
    {
        // Anything other than a boolean true, null included, counts as unchecked.
        Value = e.Value is bool value && value;
        return ValueChanged.InvokeAsync(Value);
    }
}
