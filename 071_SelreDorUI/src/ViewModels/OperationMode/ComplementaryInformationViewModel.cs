/*
 * Init-only message, icon and style values that are shown together.
 */
namespace SelreDor.UI.ViewModels.OperationMode
{
    public class ComplementaryInformationViewModel
    {
        public string Message { get; init; }

        public string Icon { get; init; }

        public string Style { get; init; }

    }
}
