/*
 * Exposes a next-button event the time settings component subscribes to.
 */
namespace SelreDor.UI.TimeSettings;

public interface ITimeSettingsContainer
{
    event EventHandler? NextButtonClicked;
}
