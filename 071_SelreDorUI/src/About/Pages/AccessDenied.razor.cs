using Microsoft.AspNetCore.Components;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Resources;

namespace SelreDor.UI.About.Pages;

public partial class AccessDenied : ComponentBase
{
}
