/*
 * Choosing an option maps the browser's value string back to a TValue by scanning Options with
 * OptionValueSelector, then reports it through ValueChanged. IsSelected marks the current option
 * while rendering.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Inputs;

/// <summary>
/// A labelled drop-down over Options. Options are told apart by OptionValueSelector, so the
/// selected one is the option whose value text matches that of Value.
/// </summary>
public partial class InputSelect<TValue> : ComponentBase
{
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public IEnumerable<TValue> Options { get; set; } = Enumerable.Empty<TValue>();

    [Parameter, EditorRequired]
    public Func<TValue, string> OptionTextSelector { get; set; } = x => x?.ToString() ?? string.Empty;

    [Parameter, EditorRequired]
    public Func<TValue, string> OptionValueSelector { get; set; } = x => x?.ToString() ?? string.Empty;

    [Parameter]
    public TValue Value { get; set; } = default!;

    [Parameter]
    public EventCallback<TValue> ValueChanged { get; set; }

    [Parameter]
    public bool Readonly { get; set; }

    /// <summary>
    /// A null Value marks no option, and the selector is not called with it.
    /// </summary>
    private bool IsSelected(string optionValue)
        => Value is not null && optionValue == OptionValueSelector(Value);

    private Task OnChange(ChangeEventArgs e)
    {
        // The first option whose value text matches wins, so duplicate value texts resolve to the
        // earlier option.
        foreach (var option in Options ?? Enumerable.Empty<TValue>())
        {
            if (OptionValueSelector(option) != e.Value?.ToString())
                continue;

            Value = option;
            return ValueChanged.InvokeAsync(Value);
        }

        // With no match, for example a value left over after Options changed, Value stays as it
        // was and nothing is raised.
        return Task.CompletedTask;
    }
}
