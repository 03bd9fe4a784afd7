namespace SelreDor.UI.Models;

/// <summary>
/// Model of a language in the UI.
/// </summary>
/// <param name="CultureInfoName">Name of the culture of this language.</param>
/// <param name="DisplayName">Translated display name of this language based on the current locale.</param>
public sealed record LanguageModel(string CultureInfoName, string DisplayName);
