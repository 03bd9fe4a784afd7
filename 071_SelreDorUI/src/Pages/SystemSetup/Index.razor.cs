/*
 * Routable SystemSetup page, limited to the RequireAdministratorRole policy, that renders only the
 * setup Container and returns true for AllowNavigationWithoutOperationMode.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.SystemSetup
{
    [Route("SystemSetup")]
    [Authorize(Policy = "RequireAdministratorRole")]
    public class Index : BaseIndex
    {
        protected override bool AllowNavigationWithoutOperationMode
        {
            get
            {
                return true;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Container>(0);
            builder.CloseComponent();
        }
    }
}
