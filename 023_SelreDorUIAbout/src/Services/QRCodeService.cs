using QRCoder;

namespace SelreDor.UI.About.Services;

/// <summary>
/// QR codes drawn by QRCoder as SVG.
/// </summary>
internal sealed class QRCodeService : IQRCodeService
{
    public string GetBase64Svg(string content)
    {
        using var data = QRCodeGenerator.GenerateQrCode(content, QRCodeGenerator.ECCLevel.M);
        var svg = new SvgQRCode(data).GetGraphic(4);
        return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(svg));
    }
}
