/*
 * Events a host raises when its revert and next buttons are clicked.
 */
namespace SelreDor.UI.NetworkSettings
{
    public interface INetworkSettingsContainer
    {
        event EventHandler RevertChangesButtonClicked;
        event EventHandler NextButtonClicked;
    }
}
