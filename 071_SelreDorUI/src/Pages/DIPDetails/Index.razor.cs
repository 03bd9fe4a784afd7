/*
 * Routable /DipDetails page, limited to the administrator-role policy, that renders only the DIP
 * details Container.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.DIPDetails
{
    [Authorize(Policy = "RequireAdministratorRole")]
    [Route("/DipDetails")]
    public class Index : BaseIndex
    {
        /// <summary>
        /// Unlike the NetworkDrives page, this page sets AllowNavigationWithoutOperationMode to
        /// false.
        /// </summary>
        protected override bool AllowNavigationWithoutOperationMode => false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Container>(0);
            builder.CloseComponent();
        }
    }
}
