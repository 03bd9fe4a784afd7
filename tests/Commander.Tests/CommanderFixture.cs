using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Commander.Tests;

/// <summary>
/// Starts the built Installation Commander (025) as the README does, with the stand-ins on PATH, a Windows host and
/// Scoop folder of its own, a client id and BelraRo topics of its own on the broker (tests/Mqtt.Tests/mosquitto.sh),
/// then, once its node is Up, the Executor (048). Both run from their own output folders on their fixed ports
/// (5373, 5374).
/// </summary>
public sealed class CommanderFixture : IDisposable
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);

    public const string Serial = "ABC123400000000001";

    /// <summary>
    /// Signs the component manifests; the Commander finds it as a root of this machine (SSL_CERT_FILE) by its subject.
    /// </summary>
    public readonly X509Certificate2 SigningCertificate;

    /// <summary>
    /// The SCOOP folder of both programs.
    /// </summary>
    public readonly string Scoop;

    /// <summary>
    /// The folder of the packages' display infos, given to the Commander and the UI as the README's start does.
    /// </summary>
    public readonly string Packages;

    public readonly string TopicPrefix = $"commander-tests/{Guid.NewGuid():N}/";
    private readonly StringBuilder _commanderOutput = new(), _executorOutput = new();
    private readonly Process _commander;
    private readonly Process? _executor;

    public CommanderFixture()
    {
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        string framework = output.Name, configuration = output.Parent!.Name;
        string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        string host = Directory.CreateTempSubdirectory("commander-tests-").FullName;
        string scoop = Scoop = Path.Combine(host, "scoop");
        Packages = Path.Combine(host, "packages");
        // The device's SMBIOS facts as the WMI stand-in reads them (a machine without SMBIOS gives none); the serial
        // carries type code 1234 (characters 3-6), the example row of 054's mapping table.
        string dmi = Directory.CreateDirectory(Path.Combine(host, "dmi")).FullName;
        foreach (var (name, value) in new[] { ("sys_vendor", "Ixdalin"), ("product_name", "DIVAR IP all-in-one 7000"), ("product_sku", "DIP-7000-8HD"), ("product_serial", Serial) })
            File.WriteAllText(Path.Combine(dmi, name), value + "\n");
        // The Scoop bucket that the install job writes manifests into is a git repository, as Scoop makes it.
        string bucket = Directory.CreateDirectory(Path.Combine(scoop, "buckets", "ixdalin")).FullName;
        Process.Start(new ProcessStartInfo("git", "init -q") { WorkingDirectory = bucket })!.WaitForExit();
        using (var rsa = RSA.Create(2048))
            SigningCertificate = new CertificateRequest("CN=Commander.Tests", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        File.WriteAllText(Path.Combine(host, "roots.pem"), SigningCertificate.ExportCertificatePem());
        string path = $"{Path.Combine(repo, "stubs", "bin")}:{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dotnet", "tools")}:{Environment.GetEnvironmentVariable("PATH")}";

        _commander = Start(Path.Combine(repo, "025_InstallationCommander", "bin", configuration, framework), "Installation.Commander.dll",
            new[]
            {
                $"--MQTT:ClientID=commander-tests-{Guid.NewGuid():N}",
                $"--BelraRoMqtt:ConnectionTopic={TopicPrefix}edge/connection",
                $"--BelraRoMqtt:RequestTopic={TopicPrefix}edge/provisioning/request",
                $"--BelraRoMqtt:ResponseTopic={TopicPrefix}edge/provisioning/response",
                $"--BelraRoMqtt:CommandTopic={TopicPrefix}command/{{deviceId}}/req/#",
                $"--BelraRoMqtt:EventTopic={TopicPrefix}event/{{tenantId}}/{{deviceId}}",
                $"--Metadata:DestinationFolder={bucket}",
                $"--Metadata:PackageDisplayInfoRepository={Packages}",
                "--Security:Certificate:SubjectName=Commander.Tests",
            },
            host, scoop, path, _commanderOutput);
        try
        {
            WaitFor("Leader is moving node [akka.tcp://SystemManagement@localhost:5373] to [Up]");
        }
        catch
        {
            Dispose();
            throw;
        }

        _executor = Start(Path.Combine(repo, "048_part", "bin", configuration, framework), "SelreDor.Executor.dll",
            Array.Empty<string>(), host, scoop, path, _executorOutput);
    }

    public string CommanderOutput
    {
        get { lock (_commanderOutput) return _commanderOutput.ToString(); }
    }

    public string ExecutorOutput
    {
        get { lock (_executorOutput) return _executorOutput.ToString(); }
    }

    public void WaitFor(string text)
    {
        var deadline = DateTime.UtcNow + Wait;
        while (!CommanderOutput.Contains(text))
        {
            if (DateTime.UtcNow > deadline || _commander.HasExited)
                throw new TimeoutException($"The Commander did not log \"{text}\":\n{CommanderOutput}");
            Thread.Sleep(200);
        }
    }

    private static Process Start(string folder, string program, string[] args, string host, string scoop, string path, StringBuilder output)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(folder, program));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        start.Environment["WINDOWS_HOST"] = host;
        start.Environment["SCOOP"] = scoop;
        start.Environment["WINDOWS_HOST_DMI"] = Path.Combine(host, "dmi");
        start.Environment["SSL_CERT_FILE"] = Path.Combine(host, "roots.pem");
        foreach (var name in new[] { "GIT_AUTHOR_NAME", "GIT_COMMITTER_NAME" }) start.Environment[name] = "Commander Tests";
        foreach (var name in new[] { "GIT_AUTHOR_EMAIL", "GIT_COMMITTER_EMAIL" }) start.Environment[name] = "tests@127.0.0.1";
        start.Environment["PATH"] = path;
        var process = Process.Start(start)!;
        DataReceivedEventHandler append = (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.OutputDataReceived += append;
        process.ErrorDataReceived += append;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    public void Dispose()
    {
        foreach (var process in new[] { _executor, _commander })
        {
            if (process is null) continue;
            process.Kill(true);
            process.WaitForExit();
            process.Dispose();
        }
    }
}
