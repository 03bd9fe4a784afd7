using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Akka.WindowsPlatform.Configurations;
using SelreDor.UI.Components.Configurations;

// The tests share the process-wide Windows host (WINDOWS_HOST, PATH) and the product's fixed ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UIModules.Tests;

/// <summary>
/// A fresh Windows host for a test (WINDOWS_HOST in a new folder, stubs/bin and the PowerShell tool first on PATH, a
/// listed time zone)
/// and the UI's services as 071's Startup registers them on Windows.
/// </summary>
internal static class WindowsHost
{
    public static string Start()
    {
        var host = Directory.CreateTempSubdirectory("windows-host-").FullName;
        var repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var tools = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools");
        Environment.SetEnvironmentVariable("WINDOWS_HOST", host);
        Environment.SetEnvironmentVariable("PATH", $"{Path.Combine(repo, "stubs", "bin")}:{tools}:{Environment.GetEnvironmentVariable("PATH")}");
        // The machine's own zone is one that the system lists, as on Windows (Etc/UTC, a container's default, is not).
        Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
        TimeZoneInfo.ClearCachedData();
        return host;
    }

    public static string Requests(string host)
    {
        var log = Path.Combine(host, "requests.log");
        return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
    }

    public static IServiceCollection UiServices(Action<IServiceCollection, IConfiguration> modules)
    {
        var configuration = new ConfigurationBuilder().Build();
        var services = new Microsoft.Extensions.DependencyInjection.ServiceCollection();
        services.AddLogging();
        services.AddSelreDorUIComponents(configuration);
        modules(services, configuration);
        services.ConfigureServiceCollectionSelreDorUIAkkaWindowsPlatform();
        return services;
    }
}
