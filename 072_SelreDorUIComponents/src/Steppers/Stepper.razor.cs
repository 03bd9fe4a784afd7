using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Steppers;

/// <summary>
/// Shows the steps in order with StepSelected as the current one. A click on a step before the
/// current one goes back to it; later steps are reached only by the page itself.
/// </summary>
public partial class Stepper : ComponentBase
{
    [Parameter, EditorRequired]
    public IList<string> Steps { get; set; } = new List<string>();

    [Parameter]
    public string? StepSelected { get; set; }

    [Parameter]
    public EventCallback<string> StepSelectedChanged { get; set; }

    private int SelectedIndex => StepSelected is null ? -1 : Steps.IndexOf(StepSelected);

    private string StepState(int index)
        => index < SelectedIndex ? "completed" : index == SelectedIndex ? "active" : string.Empty;

    private Task SelectStep(int index)
    {
        if (index >= SelectedIndex)
            return Task.CompletedTask;

        StepSelected = Steps[index];
        return StepSelectedChanged.InvokeAsync(StepSelected);
    }
}
