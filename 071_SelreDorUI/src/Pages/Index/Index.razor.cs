/*
 * Root route, limited to the administrator-role policy, deriving straight from ComponentBase and
 * rendering only the startup Container that decides where to navigate.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SelreDor.UI.Pages.Index
{
    [Authorize(Policy = "RequireAdministratorRole")]
    [Route("/")]
    public class Index : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Components.Container>(0);
            builder.CloseComponent();
        }
    }
}
