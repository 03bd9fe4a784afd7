using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SelreDor.UI.Shared;

namespace SelreDor.UI.Pages.About;

/// <summary>
/// This page is meant to show DIVAR IP system details.
/// </summary>
[Authorize(Policy = "RequireAdministratorRole")]
[Route("/About")]
public partial class Index : BaseIndex
{
    /// <summary>
    /// The page may be opened without an operation mode.
    /// </summary>
    protected override bool AllowNavigationWithoutOperationMode => true;
}
