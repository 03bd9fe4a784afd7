/*
 * Each test resets the Windows host with WindowsHost.Start, then starts a generic host that holds
 * the network-settings module's services and the Windows platform actor registry, and resolves the
 * settings view model from it. The first test selects an adapter that has an IPv4 unicast address.
 * It checks the view model's fields against what System.Net reports for that adapter, against the
 * registry value that names the selected adapter, and against the machine name. The other two
 * tests switch to manual settings, call ApplyNetworkSettings and poll. An address that does not
 * parse must set the field's error with no "EnableStatic" request logged, while valid values must
 * raise Loading and drop it again after such a request.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Akka.Hosting;
using Microsoft.Win32;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SelreDor.UI.NetworkSettings.DependencyInjection;
using SelreDor.UI.NetworkSettings.ViewModels;
using SelreDor.UI.Resources;

namespace UIModules.Tests;

/// <summary>
/// The network-settings page's view model (073) over 039's WMI network settings and host name services and the
/// platform actor behind its WindowsMapper, as Startup registers them; WMI is the stand-in that reads this machine.
/// </summary>
public sealed class NetworkSettingsTests
{
    /// <summary>The network-settings module and the UI's Windows platform actor, as Startup registers them.</summary>
    private static async Task<IHost> StartUi()
    {
        // The descriptors from WindowsHost.UiServices are copied into the builder one by one, and
        // the actor system is registered under the UI's system name.
        var ui = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                foreach (var x in WindowsHost.UiServices((s, c) => s.ConfigureNetworkSettingsModule(c))) services.Add(x);
                services.AddAkka("SystemManagementUI", (builder, _) => builder.WithActors((system, registry, resolver) =>
                    SelreDor.UI.Akka.WindowsPlatform.Configurations.ActorRegistry.ConfigureActorRegistrySelreDorUIAkkaWindowsPlatform(registry, system, resolver)));
            })
            .Build();
        // The view model is resolved only after StartAsync, so the Akka hosted service has started
        // the actor system by then.
        await ui.StartAsync();
        return ui;
    }

    [Fact]
    public async Task The_page_shows_this_machines_adapter_as_WMI_and_the_platform_actor_report_it()
    {
        WindowsHost.Start();
        using var ui = await StartUi();

        var viewModel = ui.Services.GetRequiredService<INetworkSettingsViewModel>();

        // First throws, and so fails the test, on a machine with no IPv4 adapter in the list.
        Assert.All(viewModel.NetworkAdapters, x => Assert.Equal(NetworkInterfaceType.Ethernet, x.NetworkInterfaceType));
        var adapter = viewModel.NetworkAdapters.First(x => x.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        // Selecting the adapter is what the assertions below expect to fill the address, the mask
        // and the registry value.
        viewModel.SelectedNetworkAdapter = adapter;

        var ipv4 = adapter.GetIPProperties().UnicastAddresses.First(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
        Assert.Equal(ipv4.Address.ToString(), viewModel.IPAddress.Value);
        Assert.Equal(ipv4.IPv4Mask.ToString(), viewModel.SubnetMask.Value);
        // Registry.GetValue returns null when the key is absent, so a missing key fails here
        // instead of throwing.
        Assert.Equal(adapter.Name, Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service", "IpSelected", null));
        Assert.Equal(Environment.MachineName, viewModel.ComputerName.Value);
        await ui.StopAsync();
    }

    [Fact]
    public async Task An_IP_address_that_does_not_parse_is_refused_and_the_field_says_so()
    {
        var host = WindowsHost.Start();
        using var ui = await StartUi();
        var viewModel = ui.Services.GetRequiredService<INetworkSettingsViewModel>();
        viewModel.SelectedNetworkAdapter = viewModel.NetworkAdapters.First(x => x.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        // Manual settings make ApplyNetworkSettings validate the typed address instead of using
        // automatic configuration.
        viewModel.AutoSettings = false;

        // 300 lies outside an octet's range of 0 to 255, so the address cannot parse.
        viewModel.IPAddress.Value = "300.1.1.1";
        viewModel.ApplyNetworkSettings();

        // The error appears asynchronously; this polls every 100 ms for up to 20 seconds before
        // the final assertion.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (viewModel.IPAddress.ErrorMessage != NetworkSettingsResource.INVALID_IP_ADDRESS && DateTime.UtcNow < deadline)
            await Task.Delay(100);
        Assert.Equal(NetworkSettingsResource.INVALID_IP_ADDRESS, viewModel.IPAddress.ErrorMessage);
        // With no EnableStatic request in the log, the refusal came before any adapter change
        // reached the host.
        Assert.DoesNotContain("EnableStatic", WindowsHost.Requests(host));
        await ui.StopAsync();
    }

    [Fact]
    public async Task Saving_valid_settings_ends_the_test_on_the_page()
    {
        var host = WindowsHost.Start();
        using var ui = await StartUi();
        var viewModel = ui.Services.GetRequiredService<INetworkSettingsViewModel>();
        viewModel.SelectedNetworkAdapter = viewModel.NetworkAdapters.First(x => x.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        viewModel.AutoSettings = false;
        // What the page shows each time it re-renders on PropertyChanged.
        var rendered = new System.Collections.Concurrent.ConcurrentQueue<bool>();
        // A concurrent queue is used because notifications may come from other threads.
        viewModel.PropertyChanged += (_, _) => rendered.Enqueue(viewModel.Loading);

        viewModel.ApplyNetworkSettings();

        var deadline = DateTime.UtcNow.AddSeconds(20);
        // Waits until some notification saw Loading true and the latest saw it false, which means
        // the save began and ended.
        while (!(rendered.Contains(true) && !rendered.Last()) && DateTime.UtcNow < deadline)
            await Task.Delay(100);
        Assert.Contains(true, rendered);
        Assert.False(rendered.Last());
        Assert.Contains("EnableStatic", WindowsHost.Requests(host));
        Assert.Null(viewModel.IPAddress.ErrorMessage);
        await ui.StopAsync();
    }
}
