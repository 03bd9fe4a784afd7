using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using Microsoft.AspNetCore.Authorization;
using System.Security.Principal;

namespace SelreDor.UI.Security
{
	/// <summary>
	/// This class is used to check whether the user is a member of the group 'Administrators' or not.
	/// </summary>
	[ExcludeFromCodeCoverage]
	[SupportedOSPlatform("windows")]
	public class AdminRoleAuthorizationRequirement : IAuthorizationRequirement
	{
		/// <summary>
		/// The well-known SID of the Administrators group, the string the handler compares claim values with.
		/// </summary>
		public const string AdministratorsSid = "S-1-5-32-544"; //https://learn.microsoft.com/en-us/windows/win32/secauthz/well-known-sids

		public SecurityIdentifier SID
		{
			get
			{
				// A new identifier is built on every access.
				return new SecurityIdentifier(AdministratorsSid);
			}
		}
	}
}
