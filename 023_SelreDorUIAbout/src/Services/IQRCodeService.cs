/*
 * Contract that turns text content into a Base64-encoded SVG QR code.
 */
namespace SelreDor.UI.About.Services;

internal interface IQRCodeService
{
    #region Methods
    string GetBase64Svg(string content);
    #endregion
}
