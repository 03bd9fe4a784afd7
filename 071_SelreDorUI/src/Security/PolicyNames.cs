/*
 * Holds the name of the authorization policy that requires the administrator role.
 */
namespace SelreDor.UI.Security;

public static class PolicyNames
{
    public const string REQUIRE_ADMINISTRATOR_ROLE_POLICY = "RequireAdministratorRole";
}
