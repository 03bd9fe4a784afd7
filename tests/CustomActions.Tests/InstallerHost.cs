using System.Diagnostics;
using System.Reflection;
using System.Xml.Linq;

namespace CustomActions.Tests;

/// <summary>
/// One installation as a test sets it up: its own Mono registry store (MONO_REGISTRY_PATH), the device's DMI facts
/// read by the WMI stand-in (WINDOWS_HOST_DMI), services whose programs are links to sleep; and the example host
/// that runs a custom action there under Mono.
/// </summary>
public sealed class InstallerHost : IDisposable
{
    public const string ApplianceFinderCA = "026_ApplianceFinderRequirementsCA/bin/{0}/net48/ApplianceFinder.Requirements.CA.dll";
    public const string RequirementsCA = "029_SystemManagerRequirementsCA/bin/{0}/net48/SystemManager.Requirements.CA.dll";
    public const string PackageCA = "031_SystemManagerPackageCA/bin/{0}/net48/SystemManager.Package.CA.dll";

    private const string Services = @"SYSTEM\CurrentControlSet\Services";

    private static readonly string Configuration = typeof(InstallerHost).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().Single(x => x.Key == "Configuration").Value!;

    private readonly List<Process> _processes = [];

    public InstallerHost()
    {
        Directory.CreateDirectory(Path.Combine(Root, "dmi"));
        Directory.CreateDirectory(Path.Combine(Root, "registry"));
        Directory.CreateDirectory(Path.Combine(Root, "programs"));
    }

    public string Root { get; } = Directory.CreateTempSubdirectory("custom-actions-").FullName;

    public static string RepoRoot
    {
        get
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "Program.slnx")))
                folder = folder.Parent!;
            return folder.FullName;
        }
    }

    public void Device(string model, string sku)
    {
        File.WriteAllText(Path.Combine(Root, "dmi", "product_name"), model + "\n");
        File.WriteAllText(Path.Combine(Root, "dmi", "product_sku"), sku + "\n");
    }

    /// <summary>
    /// Writes a value of HKLM in Mono's registry store: a folder per key (lower case), its values in values.xml.
    /// </summary>
    public void SetValue(string keyPath, string name, object value)
    {
        var key = Path.Combine([Root, "registry", "LocalMachine", .. keyPath.ToLowerInvariant().Split('\\')]);
        Directory.CreateDirectory(key);
        var file = Path.Combine(key, "values.xml");
        var values = File.Exists(file) ? XElement.Load(file) : new XElement("values");
        values.Elements("value").Where(x => (string?)x.Attribute("name") == name).Remove();
        values.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", value is int ? "int" : "string"), value));
        values.Save(file);
    }

    public string? GetValue(string keyPath, string name)
    {
        var file = Path.Combine([Root, "registry", "LocalMachine", .. keyPath.ToLowerInvariant().Split('\\'), "values.xml"]);
        return File.Exists(file) ? XElement.Load(file).Elements("value").FirstOrDefault(x => (string?)x.Attribute("name") == name)?.Value : null;
    }

    public bool KeyExists(string keyPath) =>
        Directory.Exists(Path.Combine([Root, "registry", "LocalMachine", .. keyPath.ToLowerInvariant().Split('\\')]));

    /// <summary>
    /// Installs a service whose program is a link to sleep under a name of its own, and gives that program.
    /// </summary>
    public string Service(string name)
    {
        var program = Path.Combine(Root, "programs", $"svc-{Guid.NewGuid():N}");
        File.CreateSymbolicLink(program, "/bin/sleep");
        SetValue($@"{Services}\{name}", "ImagePath", program);
        return program;
    }

    public static string ServiceKey(string name) => $@"{Services}\{name}";

    public void Start(string program)
    {
        _processes.Add(Process.Start(program, "120"));
    }

    /// <summary>
    /// Runs the custom action under Mono through the example host; prefix (e.g. xvfb-run) wraps the command.
    /// </summary>
    public (string Output, string Result) Run(string assembly, string action, string[] properties, params string[] prefix)
    {
        var start = new ProcessStartInfo(prefix.Length > 0 ? prefix[0] : "mono")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = Root,
        };
        foreach (var argument in prefix.Skip(1).Concat(prefix.Length > 0 ? ["mono"] : []))
            start.ArgumentList.Add(argument);
        start.ArgumentList.Add(Path.Combine(RepoRoot, $"stubs/CustomActionHost/bin/{Configuration}/net48/CustomActionHost.exe"));
        start.ArgumentList.Add(Path.Combine(RepoRoot, string.Format(assembly, Configuration)));
        start.ArgumentList.Add(action);
        foreach (var property in properties)
            start.ArgumentList.Add(property);
        start.Environment["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
        start.Environment["WINDOWS_HOST_DMI"] = Path.Combine(Root, "dmi");
        start.Environment["WINDOWS_HOST"] = Root;
        start.Environment["PATH"] = Path.Combine(RepoRoot, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH");

        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var standard = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(TimeSpan.FromMinutes(2)))
        {
            process.Kill(true);
            Assert.Fail("The custom action did not end.");
        }
        var output = standard.Result + error.Result;
        var result = output.Split('\n').Select(x => x.Trim()).LastOrDefault(x => x.StartsWith("ActionResult: "));
        return (output, result?["ActionResult: ".Length..] ?? "(none)\n" + output);
    }

    public void Dispose()
    {
        foreach (var process in _processes)
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
        Directory.Delete(Root, true);
    }
}
