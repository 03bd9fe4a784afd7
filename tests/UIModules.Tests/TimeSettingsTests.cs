/*
 * Both tests reset the Windows host and build a provider straight from WindowsHost.UiServices with
 * the time-settings module, with no generic host or Akka registry. Each test calls SyncDateTime
 * and polls the host's request log or the view model. A valid zone and server must produce the
 * tzutil and w32tm commands, and a server that is not a host name must let the call finish with no
 * w32tm logged.
 */
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.TimeSettings.DependencyInjection;
using SelreDor.UI.TimeSettings.ViewModels;

namespace UIModules.Tests;

/// <summary>
/// The time-settings page's view model (040) over 039's WindowsTimeSettingsService, as Startup registers them; the
/// Windows programs it starts (tzutil, w32tm through powershell.exe) are the stand-ins that record the request.
/// </summary>
public sealed class TimeSettingsTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    [Fact]
    public async Task Time_zone_and_time_server_go_to_tzutil_and_w32tm()
    {
        var host = WindowsHost.Start();
        using var provider = WindowsHost.UiServices((s, c) => s.ConfigureTimeSettingsModule(c)).BuildServiceProvider();
        using var viewModel = provider.GetRequiredService<ITimeSettingsViewModel>();

        // TZ is Europe/Berlin after Start, so a zone without daylight saving is always a real
        // change; First throws if no such zone exists.
        var zone = viewModel.TimeZones.First(x => !x.SupportsDaylightSavingTime && x.Id != TimeZoneInfo.Local.Id);
        viewModel.TimeZone = zone;
        viewModel.TimeServer = "127.0.0.1";
        viewModel.SyncDateTime();

        // "/resync" is expected after the w32tm configuration, so waiting for it means the whole
        // request arrived.
        var requests = await Until(() => WindowsHost.Requests(host), x => x.Contains("/resync") && x.Contains("tzutil"));
        Assert.Contains($"tzutil /s {zone.Id}", requests);
        Assert.Contains("w32tm /config /syncfromflags:manual /manualpeerlist:127.0.0.1 /update", requests);
    }

    [Fact]
    public async Task A_time_server_that_is_no_host_name_is_refused_before_any_program_runs()
    {
        var host = WindowsHost.Start();
        using var provider = WindowsHost.UiServices((s, c) => s.ConfigureTimeSettingsModule(c)).BuildServiceProvider();
        using var viewModel = provider.GetRequiredService<ITimeSettingsViewModel>();

        viewModel.TimeServer = "not a host";
        viewModel.SyncDateTime();

        await Until(() => viewModel.Loading, x => !x);
        Assert.DoesNotContain("w32tm", WindowsHost.Requests(host));
    }

    /// <summary>
    /// Reads at once and then every 200 ms until done holds or 30 seconds pass. It returns the last
    /// value without asserting, so each caller makes its own assertion.
    /// </summary>
    private static async Task<T> Until<T>(Func<T> read, Func<T, bool> done)
    {
        var deadline = DateTime.UtcNow + Wait;
        var value = read();
        while (!done(value) && DateTime.UtcNow < deadline)
        {
            await Task.Delay(200);
            value = read();
        }
        return value;
    }
}
