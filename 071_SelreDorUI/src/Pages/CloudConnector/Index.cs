/*
 * Routes /CloudConnector to administrators allowed by the named policy. Setting the override to
 * false disallows navigation here without an operation mode.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.CloudConnector
{
    [Authorize(Policy = "RequireAdministratorRole")]
    [Route("/CloudConnector")]
    public partial class Index : BaseIndex
    {
        protected override bool AllowNavigationWithoutOperationMode => false;
    }
}
