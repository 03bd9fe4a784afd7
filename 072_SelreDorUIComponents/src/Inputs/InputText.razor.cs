/*
 * OnInput copies the box's text into Value and reports it through ValueChanged, so the parent's
 * bound value follows what is typed.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Inputs;

/// <summary>
/// A labelled text box. An error message replaces the info message below it.
/// </summary>
public partial class InputText : ComponentBase
{
    /// <summary>
    /// A new Guid per instance keeps ids distinct when the parent passes none.
    /// </summary>
    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public InputType Type { get; set; } = InputType.None;

    [Parameter]
    public string Value { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public string Placeholder { get; set; } = string.Empty;

    [Parameter]
    public string? ErrorMessage { get; set; }

    [Parameter]
    public string? InfoMessage { get; set; }

    [Parameter]
    public int? MaxLength { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool Readonly { get; set; }

    [Parameter]
    public Icon? Icon { get; set; }

    private Task OnInput(ChangeEventArgs e)
    {
        // A null value becomes an empty string, so Value stays non-null after input.
        Value = e.Value?.ToString() ?? string.Empty;
        return ValueChanged.InvokeAsync(Value);
    }

    public enum InputType
    {
        None,
        Text,
        Password
    }
}
