using System.IO.Abstractions;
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

    [Fact]
    public void The_update_step_lists_the_newer_signed_system_manager_versions_and_one_can_be_chosen()
    {
        Installed.Add(("systemmanager", "9.0.0"));
        File.WriteAllText(Path.Combine(Baseline, "PackageDisplayInfo.json"), "{\"PackageName\":\"Divar IP System Manager\",\"ComponentName\":\"systemmanager\"}");
        foreach (var version in new[] { "9.1.0", "9.3.0", "9.4.0" })
            Drive.WritePackage("Divar IP System Manager", "systemmanager", version);
        Registry.SetValue(SetupKey, "SystemSetupStep", 2, RegistryValueKind.DWord);
        var site = StartSite(services => services.AddSingleton<IFileSystem>(Drive));

        var page = site.Pages.Render<SelreDor.UI.Pages.SystemSetup.Index>();

        page.WaitForAssertion(() =>
        {
            Assert.Equal(SoftwareSelectionResource.TITLE_SYSTEM_MANAGER_UPDATE, Title(page));
            var row = page.Find("#table-software-packages tbody tr");
            Assert.Equal(new[] { "Divar IP System Manager", "9.0.0" }, row.QuerySelectorAll("td").Take(2).Select(x => x.TextContent.Trim()));
            var versions = row.QuerySelector("#selectsystemmanager")!.TextContent;
            Assert.All(new[] { "9.1.0", "9.3.0", "9.4.0" }, version => Assert.Contains(version, versions));
            Assert.NotNull(page.FindAll("button").SingleOrDefault(x => x.TextContent.Trim() == SoftwareSelectionResource.CONTINUE_WITHOUT_UPDATE && !x.ClassList.Contains("d-none")));
        }, Wait);

        // Choose it and update: the licence confirmation names the version to install.
        page.WaitForAssertion(() =>
        {
            page.Find("input[name=checkboxPackage]").Change(true);
            Click(page, SoftwareSelectionResource.INSTALL_BUTTON_SYSTEM_MANAGER_UPDATE);
            Assert.Contains("9.4.0", page.Find("#modalConfirmationInstall #software-details").TextContent);
        }, Wait);
    }

    private static string Title(IRenderedComponent<SelreDor.UI.Pages.SystemSetup.Index> page) => page.Find("h1").TextContent.Trim();

    private static void Click(IRenderedComponent<SelreDor.UI.Pages.SystemSetup.Index> page, string text) =>
        page.FindAll("button").First(x => x.TextContent.Trim() == text).Click();
}
