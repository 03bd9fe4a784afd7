/*
 * Runs the uninstall program as a child dotnet process whose environment points into a temporary
 * folder made for each test. WINDOWS_HOST names a host folder for the registry and requests.log,
 * WINDOWS_HOST_DMI names files with the model and SKU, PATH puts stubs/bin first, and
 * XDG_DATA_HOME decides where the log lands. Seed writes the model, the SKU, the operation mode
 * and an uninstall entry. Each test then checks the program's log and whether requests.log records
 * an msiexec.exe call. The constructor and Dispose set and restore WINDOWS_HOST for this process,
 * whose registry calls the tests make.
 */
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace WindowsHost.Tests;

/// <summary>
/// 033's device check run as the program it is, against the registry and WMI stand-ins and the Windows programs in
/// stubs/bin: it reads the model and SKU through WMI, the operation mode and the installed products from the
/// registry, and starts msiexec.exe to uninstall the video management system on a legacy DIP in iSCSI mode.
/// </summary>
[Collection("WindowsHost")]
public sealed class UninstallGartevoTests : IDisposable
{
    /// <summary>
    /// Names the seeded uninstall subkey and is the value expected after /X in the msiexec.exe
    /// request.
    /// </summary>
    private const string PRODUCT_CODE = "{6A2C7D3E-1B4F-4C8A-9E5D-0F1A2B3C4D5E}";
    private const string SYSTEM_MANAGEMENT_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
    /// <summary>
    /// Wow6432Node is the 32-bit view of the uninstall list; the iSCSI test expects this key to be
    /// gone after the run.
    /// </summary>
    private const string UNINSTALL_PATH = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + PRODUCT_CODE;

    private readonly string _folder = Directory.CreateTempSubdirectory("windows-host-").FullName;
    private readonly string? _windowsHost = Environment.GetEnvironmentVariable("WINDOWS_HOST");

    public UninstallGartevoTests()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Path.Combine(_folder, "host"));
    }

    [Fact]
    public void LegacyDipInIscsiModeUninstallsTheVideoManagementSystem()
    {
        // Legacy model and SKU in iSCSI mode: of these tests, the only case expected to start
        // msiexec.exe.
        Seed("IXDALIN CCTV APP AIO7", "DIP-728S", "iSCSI");

        var log = RunUninstallGartevo();

        Assert.Contains("Operation mode is iSCSI", log);
        Assert.Contains($"msiexec.exe /X{PRODUCT_CODE} /qr /norestart NOREBOOT=1 NOCHECKINGPENDINGRESTART=1", Requests());
        Assert.Null(Registry.LocalMachine.OpenSubKey(UNINSTALL_PATH));
    }

    [Fact]
    public void ModelAndSkuOfTwoDifferentLegacyDipsAreNotLegacy()
    {
        // Same model as the first test but another SKU, so the legacy check fails on the pair and
        // the uninstall entry stays.
        Seed("IXDALIN CCTV APP AIO7", "DIP-524W", "iSCSI");

        var log = RunUninstallGartevo();

        Assert.Contains("Info: DIP isn't legacy. No need to uninstall GARTEVO", log);
        Assert.DoesNotContain("msiexec", Requests());
        Assert.NotNull(Registry.LocalMachine.OpenSubKey(UNINSTALL_PATH));
    }

    [Fact]
    public void LegacyDipInAnotherOperationModeKeepsTheVideoManagementSystem()
    {
        // The log shows the mode was read, yet no msiexec.exe request follows outside iSCSI mode.
        Seed("IXDALIN CCTV APP AIO5", "DIP-524W", "Standalone");

        var log = RunUninstallGartevo();

        Assert.Contains("Operation mode is Standalone", log);
        Assert.DoesNotContain("msiexec", Requests());
    }

    /// <summary>
    /// Where this machine gives no SMBIOS (an Arm virtual machine), the model comes back null, as from an empty
    /// SMBIOS field.
    /// </summary>
    [Fact]
    public void DeviceModelIsThisMachines()
    {
        // Reflection calls the private static helper directly; this process never sets
        // WINDOWS_HOST_DMI, so the helper reads this machine's own facts.
        var getProperty = typeof(SystemManager.UninstallGartevo.Program)
            .GetMethod("GetWMIClassProperty", BindingFlags.NonPublic | BindingFlags.Static)!;
        // The Linux DMI product name comes first, then the device-tree model; the result is null
        // when neither gives text.
        var expected = ReadFact("/sys/class/dmi/id/product_name") ?? ReadFact("/proc/device-tree/model");

        Assert.Equal(expected, getProperty.Invoke(null, ["SystemProductName"]));
    }

    private void Seed(string model, string sku, string operationMode)
    {
        var dmi = Directory.CreateDirectory(Path.Combine(_folder, "dmi")).FullName;
        File.WriteAllText(Path.Combine(dmi, "product_name"), model + "\n");
        File.WriteAllText(Path.Combine(dmi, "product_sku"), sku + "\n");

        Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + SYSTEM_MANAGEMENT_PATH, "DIPOperationMode", operationMode);
        using var product = Registry.LocalMachine.CreateSubKey(UNINSTALL_PATH);
        product.SetValue("DisplayName", "Ixdalin Video Management System 9.1");
    }

    private string RunUninstallGartevo()
    {
        var program = Path.ChangeExtension(typeof(SystemManager.UninstallGartevo.Program).Assembly.Location, ".dll");
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = _folder, ArgumentList = { program } };
        start.Environment["WINDOWS_HOST"] = Path.Combine(_folder, "host");
        start.Environment["WINDOWS_HOST_DMI"] = Path.Combine(_folder, "dmi");
        // PathSeparator suits each operating system, and stubs/bin comes first so its programs
        // shadow any others of the same name.
        start.Environment["PATH"] = StubsBin() + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
        // The program writes its log to LocalApplicationData\Temp, a folder that Windows has and that is made here.
        var temp = Directory.CreateDirectory(Path.Combine(_folder, "data", "Temp")).FullName;
        // The parent of Temp becomes LocalApplicationData for the child, so the log lands in the
        // folder created above.
        start.Environment["XDG_DATA_HOME"] = Path.GetDirectoryName(temp);

        using var process = Process.Start(start)!;
        Assert.True(process.WaitForExit(60000));
        // Every case, legacy or not, must exit with code 0.
        Assert.Equal(0, process.ExitCode);
        // Single fails the test when no log file or more than one matches.
        return File.ReadAllText(Directory.GetFiles(temp, "*SystemManager.UninstallGartevo.log").Single());
    }

    private string Requests()
    {
        var file = Path.Combine(_folder, "host", "requests.log");
        // Empty when no program recorded a request, so DoesNotContain passes.
        return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
    }

    private static string StubsBin()
    {
        // Walks up from the test binaries until a folder holds stubs/bin; past the root, Parent is
        // null and the loop ends.
        for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
        {
            var bin = Path.Combine(folder.FullName, "stubs", "bin");
            if (Directory.Exists(bin))
                return bin;
        }
        throw new DirectoryNotFoundException("stubs/bin");
    }

    private static string? ReadFact(string path) =>
        File.Exists(path) && File.ReadAllText(path).Trim('\0', ' ', '\n') is { Length: > 0 } text ? text : null;

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", _windowsHost);
        Directory.Delete(_folder, true);
    }
}
