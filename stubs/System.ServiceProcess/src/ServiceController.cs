// Stand-in for System.ServiceProcess.ServiceController (Windows services), with the members the product calls. A
// service is a key under HKLM\SYSTEM\CurrentControlSet\Services in the registry (the registry stand-in here), as on
// Windows, with its DisplayName and ImagePath (the command line that runs it). It is Running while a process of this
// machine runs ImagePath's program (for "dotnet X.dll", X; without ImagePath, the service name), else Stopped.
// Start runs ImagePath; Stop sends that process SIGTERM.
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace System.ServiceProcess;

public enum ServiceControllerStatus
{
    Stopped = 1,
    StartPending = 2,
    StopPending = 3,
    Running = 4,
    ContinuePending = 5,
    PausePending = 6,
    Paused = 7,
}

public class TimeoutException : System.TimeoutException
{
    public TimeoutException(string message) : base(message)
    {
    }
}

public class ServiceController : Component
{
    private const string SERVICES_PATH = @"SYSTEM\CurrentControlSet\Services";
    private const int SIGTERM = 15;

    private readonly string _name;

    public ServiceController(string name) : this(name, ".")
    {
    }

    public ServiceController(string name, string machineName)
    {
        _name = name;
        MachineName = machineName;
    }

    public string MachineName { get; }

    public string ServiceName
    {
        get
        {
            using var key = OpenKey();
            return key.Name.Substring(key.Name.LastIndexOf('\\') + 1);
        }
    }

    public string DisplayName
    {
        get
        {
            using var key = OpenKey();
            return key.GetValue("DisplayName")?.ToString() ?? ServiceName;
        }
    }

    public ServiceControllerStatus Status => ProcessIds().Any() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

    /// <summary>Status is read live, so there is nothing cached to refresh.</summary>
    public void Refresh() { }

    public bool CanStop => Status == ServiceControllerStatus.Running;

    public static ServiceController[] GetServices()
    {
        using var services = Registry.LocalMachine.OpenSubKey(SERVICES_PATH);
        return services?.GetSubKeyNames().Select(x => new ServiceController(x)).ToArray() ?? [];
    }

    public void Start() => Start([]);

    public void Start(string[] args)
    {
        var command = ImagePath();
        if (command.Length == 0 || Status == ServiceControllerStatus.Running)
            throw new InvalidOperationException($"Cannot start service {_name} on computer '{MachineName}'.",
                new Win32Exception(command.Length == 0 ? "The service has no ImagePath to run." : "An instance of the service is already running."));

        var start = new System.Diagnostics.ProcessStartInfo("/bin/sh") { UseShellExecute = false };
        var arguments = new[] { "-c", "exec \"$0\" \"$@\" </dev/null >/dev/null 2>&1 &" }.Concat(command).Concat(args);
#if NETFRAMEWORK
        // Mono splits Arguments as a POSIX shell does.
        start.Arguments = string.Join(" ", arguments.Select(x => "'" + x.Replace("'", "'\\''") + "'"));
#else
        foreach (var argument in arguments)
            start.ArgumentList.Add(argument);
#endif
        using var shell = System.Diagnostics.Process.Start(start)!;
        shell.WaitForExit();
    }

    public void Stop()
    {
        var ids = ProcessIds().ToList();
        if (ids.Count == 0)
            throw new InvalidOperationException($"Cannot stop {_name} service on computer '{MachineName}'.",
                new Win32Exception("The service has not been started."));
        foreach (var id in ids)
            _ = kill(id, SIGTERM);
    }

    public void WaitForStatus(ServiceControllerStatus desiredStatus) => WaitForStatus(desiredStatus, Timeout.InfiniteTimeSpan);

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
        var end = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
        while (Status != desiredStatus)
        {
            if (DateTime.UtcNow >= end)
                throw new TimeoutException("Time out has expired and the operation has not been completed.");
            Thread.Sleep(250);
        }
    }

    private RegistryKey OpenKey() =>
        Registry.LocalMachine.OpenSubKey(SERVICES_PATH + "\\" + _name)
        ?? throw new InvalidOperationException($"Service {_name} was not found on computer '{MachineName}'.",
            new Win32Exception("The specified service does not exist as an installed service."));

    /// <summary>
    /// ImagePath split as a command line: double quotes group, whitespace separates.
    /// </summary>
    private string[] ImagePath()
    {
        using var key = OpenKey();
        var line = key.GetValue("ImagePath")?.ToString() ?? string.Empty;
        var parts = new List<string>();
        var current = new System.Text.StringBuilder();
        var quoted = false;
        foreach (var c in line)
        {
            if (c == '"')
                quoted = !quoted;
            else if (char.IsWhiteSpace(c) && !quoted)
            {
                if (current.Length > 0)
                    parts.Add(current.ToString());
                current.Clear();
            }
            else
                current.Append(c);
        }
        if (current.Length > 0)
            parts.Add(current.ToString());
        return parts.ToArray();
    }

    private IEnumerable<int> ProcessIds()
    {
        var command = ImagePath();
        var program = command.Length == 0 ? _name : ProgramName(command);
        foreach (var folder in Directory.EnumerateDirectories("/proc"))
        {
            if (!int.TryParse(Path.GetFileName(folder), out var id) || id == System.Diagnostics.Process.GetCurrentProcess().Id)
                continue;
            string[] argv;
            try
            {
                argv = File.ReadAllText(Path.Combine(folder, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                continue;
            }
            if (argv.Length > 0 && string.Equals(ProgramName(argv), program, StringComparison.OrdinalIgnoreCase))
                yield return id;
        }
    }

    /// <summary>
    /// The program's file name without extension; for "dotnet X.dll", X.
    /// </summary>
    private static string ProgramName(string[] argv)
    {
        var first = Path.GetFileNameWithoutExtension(argv[0].Replace('\\', '/'));
        return first.Equals("dotnet", StringComparison.OrdinalIgnoreCase) && argv.Length > 1
            ? Path.GetFileNameWithoutExtension(argv[1].Replace('\\', '/'))
            : first;
    }

    [DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int sig);
}
