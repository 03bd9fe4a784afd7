/*
 * Renders the cloud connector Container with no parameters, so the Container does all of the
 * page's work.
 */
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.CloudConnector

{
    public partial class Index
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Container>(0);
            __builder.CloseComponent();
        }
    }
}
