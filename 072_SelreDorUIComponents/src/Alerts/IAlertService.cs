/*
 * Lets callers show error, info, success or warning alerts, with timed success and warning
 * variants, and hide them.
 */
namespace SelreDor.UI.Components.Alerts;

public interface IAlertService
{
    void Hide();

    void Hide(string message);

    void ShowError(string message);

    void ShowInfo(string message);

    void ShowSuccess(string message);

    void ShowTimedSuccess(string message);

    void ShowWarning(string message);

    void ShowTimedWarning(string message);
}
