namespace SelreDor.UI.Components.Configurations;

/// <summary>
/// How many years before and after the current one the date picker offers.
/// </summary>
public sealed class InputDateOptions
{
    public int PreviousYearsCount { get; set; } = 5;

    public int NextYearsCount { get; set; } = 5;
}
