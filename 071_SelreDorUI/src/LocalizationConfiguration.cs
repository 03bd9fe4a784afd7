/*
 * Limits request localization to the cultures listed in Languages.SupportedLanguages, using one
 * list for both formatting and UI resource cultures.
 */
namespace SelreDor.UI;

using SelreDor.UI.Constants;
using SelreDor.UI.Models;

using Microsoft.AspNetCore.Builder;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

[ExcludeFromCodeCoverage]
public static class LocalizationConfiguration
{
    public static void UseLocalization(this IApplicationBuilder app)
    {
        var supportedCultures = Languages.SupportedLanguages
                                    .Select(x => x.CultureInfoName)
                                    .ToArray();
        
        // A culture asked for by a request that is not in this list is ignored, and the default
        // request culture is used instead.
        app.UseRequestLocalization(new RequestLocalizationOptions()
                                        .AddSupportedCultures(supportedCultures)
                                        .AddSupportedUICultures(supportedCultures));
    }
}
