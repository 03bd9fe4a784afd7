using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace SelreDor.UI.Security
{
	[ExcludeFromCodeCoverage]
	public class AdminRoleAuthorizationHandler : AuthorizationHandler<AdminRoleAuthorizationRequirement>
	{
		[SupportedOSPlatform("windows")]
		protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, AdminRoleAuthorizationRequirement requirement)
		{
			// Any claim whose value equals the SID string matches, whatever its type. Fail()
			// blocks the requirement even if another handler succeeds. The string is compared as
			// it is, since building a SecurityIdentifier throws off Windows.
			if (context.User.Claims.FirstOrDefault(claim => claim.Value.Equals(AdminRoleAuthorizationRequirement.AdministratorsSid)) != null)
				context.Succeed(requirement);
			else
				context.Fail();

			return Task.CompletedTask;
		}
	}
}
