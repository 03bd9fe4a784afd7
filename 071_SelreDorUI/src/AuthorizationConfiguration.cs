/*
 * Registers the admin-role authorization handler and policy, and makes authorization apply by
 * default. The handler evaluates the requirement that the "RequireAdministratorRole" policy
 * carries, so the policy can only succeed through it.
 */
namespace SelreDor.UI;

using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Security;

[SupportedOSPlatform("windows")]
[ExcludeFromCodeCoverage]
public static class AuthorizationConfiguration
{
    public static void AddAuthorization(this IServiceCollection services)
    {
        services.AddSingleton<IAuthorizationHandler, AdminRoleAuthorizationHandler>();
        services.AddAuthorization(options =>
        {
            options.AddPolicy("RequireAdministratorRole", policy =>
            {
                policy.Requirements.Add(new AdminRoleAuthorizationRequirement());
            });
            // The default policy requires an authenticated user unless changed, so with it as the
            // fallback, every endpoint without its own authorization metadata demands sign-in.
            options.FallbackPolicy = options.DefaultPolicy;
        });
    }
}
