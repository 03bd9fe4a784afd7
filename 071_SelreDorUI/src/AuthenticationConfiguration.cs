/*
 * Registers the UI host's authentication scheme, chosen by the operating system the process runs
 * on.
 */
namespace SelreDor.UI;

using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Negotiate;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Security;

[ExcludeFromCodeCoverage]
public static class AuthenticationConfiguration
{
    /// <summary>
    /// Windows sign-in (Negotiate) on Windows; elsewhere the development sign-in stand-in.
    /// </summary>
    public static void AddAuthenticationServices(this IServiceCollection services)
    {
        // Checked at run time. On Windows, Negotiate becomes the default scheme. Elsewhere,
        // DevelopmentSignInHandler is registered and made the default under its SCHEME name, and
        // the null argument applies no option configuration.
        if (OperatingSystem.IsWindows())
            services.AddAuthentication(NegotiateDefaults.AuthenticationScheme).AddNegotiate();
        else
            services.AddAuthentication(DevelopmentSignInHandler.SCHEME)
                    .AddScheme<AuthenticationSchemeOptions, DevelopmentSignInHandler>(DevelopmentSignInHandler.SCHEME, null);
    }
}
