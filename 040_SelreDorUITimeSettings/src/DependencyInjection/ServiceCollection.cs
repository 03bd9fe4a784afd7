/*
 * Registers the view model as transient, so each injecting component gets its own instance to
 * dispose. The configuration argument is not read.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.TimeSettings.ViewModels;

namespace SelreDor.UI.TimeSettings.DependencyInjection;

[ExcludeFromCodeCoverage]
public static class ServiceCollection
{
    public static IServiceCollection ConfigureTimeSettingsModule(this IServiceCollection services, IConfiguration _)
        => services.AddTransient<ITimeSettingsViewModel, TimeSettingsViewModel>();
}
