/*
 * Runs the device, version and installed-product checks, using a new InstallerHost in each test.
 * Each test seeds a device model and SKU, a Winlogon shell, or Uninstall registry entries. It then
 * runs one named action from the appliance-finder or requirements assembly with optional
 * NAME=value properties. Finally it asserts the result string and, on failure, a message in the
 * output. One theory answers the action's dialog on a virtual X display by sending keys with
 * xdotool.
 */
namespace CustomActions.Tests;

/// <summary>
/// The installers' requirement checks (026 and 029) as Windows Installer runs them, here the example host under Mono.
/// </summary>
public class RequirementsTests
{
    /// <summary>
    /// Parent of the product entry seeded in the minimum-version theory; the installed-product
    /// theory writes under the Wow6432Node path instead.
    /// </summary>
    private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
    /// <summary>
    /// Holds the Shell value that the appliance-finder theory sets to either the appliance shell or
    /// explorer.exe.
    /// </summary>
    private const string Winlogon = @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon";

    /// <summary>
    /// Only the first SKU with the appliance shell passes. A wrong SKU or a wrong shell fails on
    /// its own, and IGNOREDIPRESTRICTIONS=1 lets even the wrong SKU with the wrong shell pass.
    /// </summary>
    [Theory]
    [InlineData("DIP-73XS", "ixdalin-shell.exe", new string[0], "Success")]
    [InlineData("DIP-74XS", "ixdalin-shell.exe", new string[0], "Failure")]
    [InlineData("DIP-73XS", "explorer.exe", new string[0], "Failure")]
    [InlineData("DIP-74XS", "explorer.exe", new[] { "IGNOREDIPRESTRICTIONS=1" }, "Success")]
    public void ApplianceFinder_ValidateDevice_accepts_only_its_DIP_with_the_appliance_shell(string sku, string shell, string[] properties, string expected)
    {
        using var host = new InstallerHost();
        host.Device("IXDALIN CCTV APP AIO7", sku);
        host.SetValue(Winlogon, "Shell", shell);

        var (output, result) = host.Run(InstallerHost.ApplianceFinderCA, "ValidateDevice", properties);

        Assert.Equal(expected, result);
        if (expected == "Failure")
            Assert.Contains("Error: DIP", output);
    }

    /// <summary>
    /// Rows cover a model and SKU that pass, an unlisted SKU that fails unless
    /// IGNOREDIPRESTRICTIONS=1 is given, and a SKU that passes with IsSuperMicroDip set to "1".
    /// Every row, the failing one included, expects that value to read "0" or "1" afterwards.
    /// </summary>
    [Theory]
    [InlineData("IXDALIN CCTV APP AIO4", "DIP-45XW", new string[0], "Success", "0")]
    [InlineData("IXDALIN CCTV APP AIO7", "DIP-999X", new string[0], "Failure", "0")]
    [InlineData("IXDALIN CCTV APP AIO7", "DIP-999X", new[] { "IGNOREDIPRESTRICTIONS=1" }, "Success", "0")]
    [InlineData("IXDALIN CCTV APP AIO7", "DIP-73XS", new string[0], "Success", "1")]
    public void SystemManager_ValidateDevice_accepts_the_listed_DIPs_and_records_a_Super_Micro_one(string model, string sku, string[] properties, string expected, string superMicro)
    {
        using var host = new InstallerHost();
        host.Device(model, sku);

        var (output, result) = host.Run(InstallerHost.RequirementsCA, "ValidateDevice", properties);

        Assert.Equal(expected, result);
        Assert.Equal(superMicro, host.GetValue(@"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service", "IsSuperMicroDip"));
        if (expected == "Failure")
            Assert.Contains("Error: DIP model is not allow to run this installer.", output);
    }

    /// <summary>
    /// On a Super Micro DIP with SuperDoctor chosen in full UI, the dialog opens (under Xvfb); Cancel ends setup.
    /// </summary>
    [Theory]
    [InlineData("Escape", "UserExit")]
    [InlineData("Return", "Success")]
    public void SystemManager_ValidateDevice_asks_about_SuperDoctor_and_Cancel_exits(string key, string expected)
    {
        using var host = new InstallerHost();
        host.Device("IXDALIN CCTV APP AIO7", "DIP-73XS");
        var answer = Path.Combine(host.Root, "answer.sh");
        // The script starts the given command in the background. While that process lives, for up
        // to 60 one-second rounds, it focuses every visible window titled 'DIVAR IP System
        // Manager' and presses the key. It ends with wait, so the script exits with the command's
        // own status.
        File.WriteAllText(answer, $"""
            "$@" &
            host=$!
            for i in $(seq 60); do
              kill -0 $host 2>/dev/null || break
              for window in $(xdotool search --onlyvisible --name 'DIVAR IP System Manager' 2>/dev/null); do
                xdotool windowfocus --sync "$window" key {key} 2>/dev/null
              done
              sleep 1
            done
            wait $host
            """);

        // xvfb-run -a picks a free display number and runs bash on the script, so the dialog that
        // these two properties lead to has a screen to open on. Escape is expected to give
        // UserExit and Return to give Success.
        var (_, result) = host.Run(InstallerHost.RequirementsCA, "ValidateDevice", ["INSTALLSUPERDOCTOR=1", "UI_LEVEL=4"],
            "xvfb-run", "-a", "bash", answer);

        Assert.Equal(expected, result);
    }

    /// <summary>
    /// A product registered at exactly the minimum version passes. One below it fails, with a
    /// message naming that minimum.
    /// </summary>
    [Theory]
    [InlineData("11.1.1.65", "Success")]
    [InlineData("11.1.0.0", "Failure")]
    public void CheckGartevoVersion_on_a_legacy_DIP_needs_the_minimum_version_registered(string version, string expected)
    {
        using var host = new InstallerHost();
        host.Device("IXDALIN CCTV APP AIO7", "DIP-728S");
        // The subkey name is an arbitrary GUID; the entry carries DisplayName and DisplayVersion,
        // and DisplayVersion is the version under test.
        host.SetValue($@"{Uninstall}\{{0A6E2C31-0000-0000-0000-000000000001}}", "DisplayName", "Ixdalin Video Management System");
        host.SetValue($@"{Uninstall}\{{0A6E2C31-0000-0000-0000-000000000001}}", "DisplayVersion", version);

        var (output, result) = host.Run(InstallerHost.RequirementsCA, "CheckGartevoVersion", []);

        Assert.Equal(expected, result);
        if (expected == "Failure")
            Assert.Contains("Ixdalin Video Management System minimum version (11.1.1.65) is not installed in this machine.", output);
    }

    /// <summary>
    /// Only these two rows are checked: 2.6.0 registered fails and 2.5.0 registered passes.
    /// </summary>
    [Theory]
    [InlineData("2.6.0", "Failure")]
    [InlineData("2.5.0", "Success")]
    public void CheckSystemManagerInstalled_refuses_another_registered_version(string version, string expected)
    {
        using var host = new InstallerHost();
        host.SetValue($@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{{7C1B0D52-0000-0000-0000-000000000002}}", "DisplayName", "DIVAR IP System Manager");
        host.SetValue($@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{{7C1B0D52-0000-0000-0000-000000000002}}", "DisplayVersion", version);

        var (_, result) = host.Run(InstallerHost.RequirementsCA, "CheckSystemManagerInstalled", []);

        Assert.Equal(expected, result);
    }
}
