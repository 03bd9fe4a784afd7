/*
 * Lists the supported languages as pairs of culture code and short display label.
 */
using SelreDor.UI.Models;

namespace SelreDor.UI.Constants;

public struct Languages
{
	/// <summary>
	/// The getter builds a new array on each read, so a caller that changes the returned array does
	/// not affect later reads.
	/// </summary>
	public static LanguageModel[] SupportedLanguages { get => new LanguageModel[] {
        new ("en", "EN"),
        new ("it", "IT"),
        new ("pl", "PL"),
        new ("ru", "RU"),
        new ("de", "DE"),
        new ("nl", "NL"),
        new ("zh-TW", "ZH-TW"),
        new ("pt-BR", "PT"),
        new ("tr", "TR"),
        new ("fr", "FR"),
        new ("zh-CN", "ZH-CN"),
		new ("es", "ES") }; }
}
