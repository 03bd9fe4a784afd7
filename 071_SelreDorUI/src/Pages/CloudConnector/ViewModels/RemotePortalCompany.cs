/*
 * Company entry for the view, built from UserCompanyDetails through an explicit conversion. It is
 * disabled for any role other than administrator.
 */
using SelreDor.UI.Akka.Features.CloudProvider.DTOs;

namespace SelreDor.UI.Pages.CloudConnector.ViewModels;

public sealed record RemotePortalCompany(string Name, string RemoteId, string UserRole, bool Verified)
{
    private const string ADMIN_ROLE_NAME = "Administrator";

    /// <summary>
    /// string.Equals is ordinal and case-sensitive, so "administrator" in lower case still counts
    /// as disabled.
    /// </summary>
    public bool Disabled => !UserRole.Equals(ADMIN_ROLE_NAME);

    /// <summary>
    /// Copies the four fields by name, so the cast must be written out explicitly.
    /// </summary>
    public static explicit operator RemotePortalCompany(UserCompanyDetails company) => new RemotePortalCompany(company.Name, company.RemoteId, company.UserRole, company.Verified);
}
