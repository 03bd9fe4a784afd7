using Microsoft.AspNetCore.Components;
using SelreDor.UI.Resources;

namespace SelreDor.UI.Layout;

public partial class Footer : ComponentBase
{
}
