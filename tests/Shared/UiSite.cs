using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Hosting;

namespace Tests.Shared;

/// <summary>
/// The web UI started as its Program starts it (071's Startup: its services, actors, SignalR hubs), on the product's
/// test address with the given settings, and a bUnit context that renders its pages with the site's services and a
/// navigation at the site's address (the pages connect their hubs there). Linked into the test projects of the screens.
/// </summary>
public sealed class UiSite : IDisposable
{
    public const string Url = "http://127.0.0.1:5379";

    private readonly IHost _host;

    public UiSite(IDictionary<string, string?>? settings = null, Action<IServiceCollection>? replace = null, params string[] args)
    {
        var repository = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(repository.FullName, "Program.slnx"))) repository = repository.Parent!;
        // From the UI's project folder, as `dotnet run` starts it: its appsettings.json, then the test's settings.
        _host = SelreDor.UI.Program.CreateHostBuilder(["--urls", Url, "--applicationName", "SelreDor.UI",
                "--contentRoot", Path.Combine(repository.FullName, "071_SelreDorUI"), .. args])
            .ConfigureAppConfiguration(builder => builder.AddInMemoryCollection(settings ?? new Dictionary<string, string?>()))
            .ConfigureServices(services => replace?.Invoke(services))
            .Build();
        _host.Start();
        Pages = new BunitContext();
        Pages.JSInterop.Mode = JSRuntimeMode.Loose;
        Pages.Services.AddAuthorization();
        Pages.Services.AddSingleton<NavigationManager>(Navigation);
        // The pages' options are the site's (bUnit's own container would make empty ones).
        Pages.Services.RemoveAll(typeof(IOptions<>));
        Pages.Services.AddFallbackServiceProvider(_host.Services);
    }

    public IServiceProvider Services => _host.Services;

    public BunitContext Pages { get; }

    public SiteNavigation Navigation { get; } = new();

    public void Dispose()
    {
        Pages.Dispose();
        _host.StopAsync().Wait(TimeSpan.FromSeconds(20));
        _host.Dispose();
    }
}

/// <summary>
/// The browser's address bar: at the site's address, recording where a page sends it.
/// </summary>
public sealed class SiteNavigation : NavigationManager
{
    public SiteNavigation() => Initialize(UiSite.Url + "/", UiSite.Url + "/");

    protected override void NavigateToCore(string uri, NavigationOptions options) => Uri = ToAbsoluteUri(uri).ToString();
}
