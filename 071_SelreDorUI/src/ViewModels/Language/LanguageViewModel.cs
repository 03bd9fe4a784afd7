/*
 * Holds a culture name together with the text shown for it, both read-only from outside; the
 * constructor takes the culture name first.
 */
namespace SelreDor.UI.ViewModels.Language
{
    public sealed class LanguageViewModel
    {
        #region Attributes

        public string DisplayName { get; private set; }

        public string CultureInfoName { get; private set; }
        #endregion

        #region Constructor
        public LanguageViewModel(string cultureInfoName, string displayName)
        {
            DisplayName = displayName;
            CultureInfoName = cultureInfoName;
        }
        #endregion
    }
}
