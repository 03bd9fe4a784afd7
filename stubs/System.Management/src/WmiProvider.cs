// Stand-in for the WMI providers that the product's queries reach: each class is read from this machine's facts
// (SMBIOS/DMI in /sys/class/dmi/id, the device tree, /proc, /etc/os-release, the network interfaces). A fact this
// machine does not give is null, as WMI gives for an empty SMBIOS field. $WINDOWS_HOST_DMI names another DMI folder.
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;

namespace System.Management;

/// <summary>
/// On Windows, DHCPEnabled in Win32_NetworkAdapterConfiguration says whether the adapter is set to
/// use DHCP, lease or no lease. Here it only says whether a lease file or systemd lease for the
/// interface is found, so a DHCP adapter that holds no lease reads false.
/// </summary>
internal static class WmiProvider
{
    private static readonly Dictionary<string, Dictionary<string, Func<IEnumerable<Dictionary<string, object?>>>>> Namespaces =
        new(StringComparer.OrdinalIgnoreCase)
        {
            [@"ROOT\WMI"] = new(StringComparer.OrdinalIgnoreCase)
            {
                ["MS_SystemInformation"] = SystemInformation,
            },
            [@"ROOT\CIMV2"] = new(StringComparer.OrdinalIgnoreCase)
            {
                ["Win32_ComputerSystem"] = ComputerSystem,
                ["Win32_BIOS"] = Bios,
                ["Win32_Processor"] = Processor,
                ["Win32_PhysicalMemory"] = PhysicalMemory,
                ["Win32_OperatingSystem"] = OperatingSystem,
                ["Win32_NetworkAdapterConfiguration"] = NetworkAdapterConfiguration,
            },
        };

    public static IReadOnlyList<IReadOnlyDictionary<string, object?>> GetInstances(string namespaceName, string className)
    {
        if (!Namespaces.TryGetValue(namespaceName, out var classes))
            throw new ManagementException(ManagementStatus.InvalidNamespace, "Invalid namespace");
        if (!classes.TryGetValue(className, out var instances))
            throw new ManagementException(ManagementStatus.InvalidClass, "Invalid class");
        return instances().Select(x => (IReadOnlyDictionary<string, object?>)new Dictionary<string, object?>(x, StringComparer.OrdinalIgnoreCase)).ToList();
    }

    private static IEnumerable<Dictionary<string, object?>> SystemInformation()
    {
        yield return new()
        {
            ["InstanceName"] = @"ROOT\mssmbios\0000_0",
            ["SystemProductName"] = Dmi("product_name") ?? DeviceTree("model"),
            ["SystemSKU"] = Dmi("product_sku"),
        };
    }

    private static IEnumerable<Dictionary<string, object?>> ComputerSystem()
    {
        yield return new()
        {
            ["Name"] = Environment.MachineName,
            ["DNSHostName"] = System.Net.Dns.GetHostName(),
            ["Model"] = Dmi("product_name") ?? DeviceTree("model"),
            ["Manufacturer"] = Dmi("sys_vendor"),
        };
    }

    private static IEnumerable<Dictionary<string, object?>> Bios()
    {
        yield return new()
        {
            ["SerialNumber"] = Dmi("product_serial") ?? DeviceTree("serial-number"),
        };
    }

    /// <summary>
    /// One instance per processor package. The name is /proc/cpuinfo's "model name" or, where the kernel gives none
    /// (Arm), lscpu's "Model name".
    /// </summary>
    private static IEnumerable<Dictionary<string, object?>> Processor()
    {
        var name = Field(ReadLines("/proc/cpuinfo"), "model name") ?? Field(Run("lscpu"), "Model name");
        var packages = Directory.Exists("/sys/devices/system/cpu")
            ? Directory.GetDirectories("/sys/devices/system/cpu", "cpu*")
                .Select(x => Read(Path.Combine(x, "topology", "physical_package_id")))
                .Where(x => x != null).Distinct().Count()
            : 0;
        return Enumerable.Range(0, Math.Max(packages, 1)).Select(_ => new Dictionary<string, object?> { ["Name"] = name });
    }

    /// <summary>
    /// One instance per populated memory device of SMBIOS (type 17), Capacity in bytes; where SMBIOS is not readable,
    /// one instance holding the memory the kernel reports.
    /// </summary>
    private static IEnumerable<Dictionary<string, object?>> PhysicalMemory()
    {
        var modules = new List<ulong>();
        const string entries = "/sys/firmware/dmi/entries";
        if (Directory.Exists(entries))
        {
            foreach (var entry in Directory.GetDirectories(entries, "17-*"))
            {
                try
                {
                    var raw = File.ReadAllBytes(Path.Combine(entry, "raw"));
                    if (raw.Length < 0x0E)
                        continue;
                    ulong size = BitConverter.ToUInt16(raw, 0x0C);
                    if (size is 0 or 0xFFFF)
                        continue;
                    if (size == 0x7FFF && raw.Length >= 0x20)
                        size = (BitConverter.ToUInt32(raw, 0x1C) & 0x7FFFFFFF) * 1048576UL;
                    else
                        size = (size & 0x8000) != 0 ? (size & 0x7FFF) * 1024UL : size * 1048576UL;
                    modules.Add(size);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        // This fallback reports the kernel's MemTotal, which leaves out memory that the firmware
        // and kernel reserve. It can therefore be less than the installed modules that WMI would
        // list.
        if (modules.Count == 0)
        {
            var total = Field(ReadLines("/proc/meminfo"), "MemTotal")?.Split(' ')[0];
            if (ulong.TryParse(total, out var kb))
                modules.Add(kb * 1024);
        }

        return modules.Select(x => new Dictionary<string, object?> { ["Capacity"] = x });
    }

    /// <summary>
    /// Name from /etc/os-release, Version the kernel release, dates as CIM_DATETIME strings as WMI gives them.
    /// </summary>
    private static IEnumerable<Dictionary<string, object?>> OperatingSystem()
    {
        var release = ReadLines("/etc/os-release")
            .Select(x => x.Split(new[] { '=' }, 2)).Where(x => x.Length == 2)
            .ToLookup(x => x[0], x => x[1].Trim('"'));
        var uptime = Read("/proc/uptime")?.Split(' ')[0];
        DateTime? boot = double.TryParse(uptime, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)
            ? DateTime.Now.AddSeconds(-seconds) : null;
        DateTime? installed = File.Exists("/etc/machine-id") ? File.GetLastWriteTime("/etc/machine-id") : null;
        // On Windows, Name is the edition followed by "|", the Windows folder and the boot
        // partition, and Version is a number such as 10.0.x. Here both are Linux text, so code
        // that splits Name at "|" or parses Version as a number gets other results.
        yield return new()
        {
            ["Name"] = release["PRETTY_NAME"].FirstOrDefault(),
            ["Version"] = Read("/proc/sys/kernel/osrelease"),
            ["BuildNumber"] = release["BUILD_ID"].FirstOrDefault() ?? release["VERSION_ID"].FirstOrDefault(),
            ["InstallDate"] = CimDateTime(installed),
            ["LastBootUpTime"] = CimDateTime(boot),
        };
    }

    /// <summary>
    /// One instance per network interface, SettingID being the interface's Id as .NET gives it, as on Windows.
    /// DHCPEnabled is whether a DHCP client holds a lease for it.
    /// </summary>
    private static IEnumerable<Dictionary<string, object?>> NetworkAdapterConfiguration() =>
        NetworkInterface.GetAllNetworkInterfaces().Select(x => new Dictionary<string, object?>
        {
            ["SettingID"] = x.Id,
            ["DHCPEnabled"] = HasDhcpLease(x.Name),
        });

    private static bool HasDhcpLease(string name)
    {
        var index = Read($"/sys/class/net/{name}/ifindex");
        if (index != null && File.Exists($"/run/systemd/netif/leases/{index}"))
            return true;
        string[] leaseFolders = ["/var/lib/dhcp", "/var/lib/dhclient", "/var/lib/NetworkManager", "/run/dhcpcd", "/var/lib/dhcpcd"];
        return leaseFolders.Where(Directory.Exists)
            .SelectMany(x => Directory.EnumerateFiles(x, "*.lease*"))
            .Any(x => Path.GetFileName(x).Split('.', '-', '_').Contains(name));
    }

    private static string? CimDateTime(DateTime? time) => time is { } t
        ? t.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture)
          + ((int)TimeZoneInfo.Local.GetUtcOffset(t).TotalMinutes).ToString("+000;-000", CultureInfo.InvariantCulture)
        : null;

    private static string? Dmi(string name) =>
        Read(Path.Combine(Environment.GetEnvironmentVariable("WINDOWS_HOST_DMI") is { Length: > 0 } dmi ? dmi : "/sys/class/dmi/id", name));

    private static string? DeviceTree(string name) => Read(Path.Combine("/proc/device-tree", name))?.TrimEnd('\0');

    private static string? Read(string path)
    {
        try
        {
            var text = File.ReadAllText(path).Trim();
            return text.Length == 0 ? null : text;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    private static string[] ReadLines(string path) => Read(path)?.Split('\n') ?? [];

    private static string? Field(IEnumerable<string> lines, string name) => lines
        .Select(x => x.Split(new[] { ':' }, 2)).Where(x => x.Length == 2 && x[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
        .Select(x => x[1].Trim()).FirstOrDefault(x => x.Length > 0);

    private static string[] Run(string program)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo(program) { RedirectStandardOutput = true, UseShellExecute = false });
            var output = process!.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Split('\n');
        }
        catch (System.ComponentModel.Win32Exception)
        {
            return [];
        }
    }
}
