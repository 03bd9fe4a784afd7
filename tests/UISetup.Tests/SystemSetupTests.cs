using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.Resources;

namespace UISetup.Tests;

/// <summary>
/// The setup wizard (071's Pages/SystemSetup) on a device without an operation mode, with the modules it hosts: 073's
/// network settings and 040's time settings over 039's Windows services (the WMI, registry and program stand-ins here),
/// the system manager update and the operation-mode list through 058 and the SDK.
/// </summary>
public sealed class SystemSetupTests : UiTestKit
{
    private const string SetupKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";

    [Fact]
    public void The_wizard_walks_from_network_and_time_settings_over_the_update_to_the_operation_mode_and_keeps_the_step()
    {
        var site = StartSite();
        var page = site.Pages.Render<SelreDor.UI.Pages.SystemSetup.Index>();

        // Network settings: this machine's adapter, as WMI reports it.
        page.WaitForAssertion(() => Assert.Equal(NetworkSettingsResource.NETWORK_SETTINGS_TITLE, page.Find("h1").TextContent.Trim()), Wait);
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("select option")), Wait);
        // The adapter of this machine's local network (the list may start with another).
        var adapter = NetworkInterface.GetAllNetworkInterfaces().First(x => x.OperationalStatus == OperationalStatus.Up &&
            x.NetworkInterfaceType == NetworkInterfaceType.Ethernet &&
            x.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork));
        page.Find("select#network-adapter").Change(adapter.Name);
        Click(page, NetworkSettingsResource.NEXT);

        // Time settings: the step is kept in the registry.
        page.WaitForAssertion(() => Assert.Equal(TimeSettingsResource.TIME_SETTINGS_TITLE, page.Find("h1").TextContent.Trim()), Wait);
        Assert.Equal(1, Registry.GetValue(SetupKey, "SystemSetupStep", null));
        page.WaitForAssertion(() => Assert.False(page.Find("button").HasAttribute("disabled")), Wait);
        Click(page, TimeSettingsResource.NEXT);

        // System manager update: nothing newer than the installed manager, so the step only goes on.
        page.WaitForAssertion(() => Assert.Equal(SoftwareSelectionResource.TITLE_SYSTEM_MANAGER_UPDATE, page.Find("h1").TextContent.Trim()), Wait);
        Assert.Equal(2, Registry.GetValue(SetupKey, "SystemSetupStep", null));
        // The button answers once the interface scanner has reported this machine's active adapter.
        page.WaitForAssertion(() =>
        {
            if (Title(page) == SoftwareSelectionResource.TITLE_SYSTEM_MANAGER_UPDATE)
                Click(page, SoftwareSelectionResource.NEXT_BUTTON);
            Assert.Equal(SoftwareSelectionResource.TITLE_OPERATION_MODE, Title(page));
        }, Wait);
        Assert.Equal(3, Registry.GetValue(SetupKey, "SystemSetupStep", null));
        Assert.Equal(new[] { "completed", "completed", "completed", "active" },
            page.FindAll("li.stepper-step").Select(x => x.ClassList.Last()));
    }

    private static string Title(IRenderedComponent<SelreDor.UI.Pages.SystemSetup.Index> page) => page.Find("h1").TextContent.Trim();

    private static void Click(IRenderedComponent<SelreDor.UI.Pages.SystemSetup.Index> page, string text) =>
        page.FindAll("button").First(x => x.TextContent.Trim() == text).Click();
}
