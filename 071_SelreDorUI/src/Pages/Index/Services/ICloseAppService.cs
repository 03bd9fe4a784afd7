/*
 * Declares a single operation for closing the application.
 */
namespace SelreDor.UI.Pages.Index.Services;

internal interface ICloseAppService
{
    void Close();
}
