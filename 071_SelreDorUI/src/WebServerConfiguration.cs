/*
 * Binds Kestrel settings from configuration, checks them with a validator, and makes HTTPS
 * redirection answer with permanent 308 responses.
 */
namespace SelreDor.UI;

using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

[ExcludeFromCodeCoverage]
public static class WebServerConfiguration
{
    public static void AddWebServerServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<KestrelOptions>(configuration.GetSection(KestrelOptions.Options));
        // The validator runs when KestrelOptions is first resolved; a failure throws instead of
        // handing out invalid settings.
        services.AddSingleton<IValidateOptions<KestrelOptions>, ValidateKestrelOptions>();
        
        services.AddHttpsRedirection(options =>
        {
            // A 308 keeps the method and body, so a POST stays a POST after redirection, and
            // browsers may cache it.
            options.RedirectStatusCode = StatusCodes.Status308PermanentRedirect;
        });
    }
}
