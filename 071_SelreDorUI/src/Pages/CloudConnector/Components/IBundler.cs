/*
 * Declares a contract for showing an alert with an icon and style, and for hiding it.
 */
using SelreDor.UI.Components;

namespace SelreDor.UI.Pages.CloudConnector.Components;

internal interface IBundler
{
    void ShowAlert(string message, Icon icon, Style style);
    void HideAlert();
}
