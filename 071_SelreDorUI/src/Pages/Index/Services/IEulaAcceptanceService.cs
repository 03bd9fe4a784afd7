/*
 * Contract for checking whether the EULA is accepted and for recording acceptance at a given time.
 */
namespace SelreDor.UI.Pages.Index.Services;

public interface IEulaAcceptanceService
{
    bool IsEulaAccepted();

    Task AcceptEulaAsync(DateTimeOffset dateTime);
}
