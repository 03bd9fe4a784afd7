// Stand-in for Windows sign-in (Negotiate with the Windows account), which needs a Windows host: on other systems it
// signs every request in as this machine's user, member of the administrators group (SID S-1-5-32-544), the claim
// that AdminRoleAuthorizationHandler looks for. For development and test runs only.
namespace SelreDor.UI.Security;

using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

public sealed class DevelopmentSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SCHEME = "DevelopmentSignIn";
    private const string ADMINISTRATORS_SID = "S-1-5-32-544";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var identity = new ClaimsIdentity(
            [new Claim(ClaimTypes.Name, Environment.UserName), new Claim(ClaimTypes.GroupSid, ADMINISTRATORS_SID)], SCHEME);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SCHEME)));
    }
}
