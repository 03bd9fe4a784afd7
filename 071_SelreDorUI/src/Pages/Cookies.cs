/*
 * Names one cookie, and nameof makes its value the text "DipRegistration".
 */
namespace SelreDor.UI.Pages
{
    public struct Cookies
    {
        public const string DipRegistration = nameof(DipRegistration);
    }
}
