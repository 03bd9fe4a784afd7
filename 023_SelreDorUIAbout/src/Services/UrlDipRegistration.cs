using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using SelreDor.UI.About.ViewModels;

namespace SelreDor.UI.About.Services;

/// <summary>
/// The registration page's address ("DipRegistration:Url" in the settings) with the device's serial number and
/// commercial type number as its query.
/// </summary>
internal sealed class UrlDipRegistration(IConfiguration configuration) : IUrlDipRegistration
{
    public string Create(IDivarIPDetailsViewModel viewModel) =>
        QueryHelpers.AddQueryString(configuration["DipRegistration:Url"] ?? string.Empty, new Dictionary<string, string?>
        {
            ["serialNumber"] = viewModel.SerialNumber,
            ["ctn"] = viewModel.CommercialTypeNumber,
        });
}
