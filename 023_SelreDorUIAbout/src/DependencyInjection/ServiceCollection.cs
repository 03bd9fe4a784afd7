using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.About.Services;
using SelreDor.UI.About.ViewModels;

namespace SelreDor.UI.About.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    /// <summary>
    /// The device details are one per application (their actor is registered once); the other view
    /// models are made per page.
    /// </summary>
    public static IServiceCollection ConfigureAboutModule(this IServiceCollection services, IConfiguration _)
    {
        services.AddSingleton<IDivarIPDetailsViewModel, DivarIPDetailsViewModel>();
        services.AddTransient<IOperatingSystemDetailsViewModel, OperatingSystemDetailsViewModel>();
        services.AddTransient<ISelreDorDetailsViewModel, SelreDorDetailsViewModel>();
        services.AddSingleton<IQRCodeService, QRCodeService>();
        services.AddSingleton<IUrlDipRegistration, UrlDipRegistration>();

        return services;
    }
}
