/*
 * Runs the limited-user setup program as a child dotnet process in a temporary folder made for
 * each test, and checks its exit code, the log lines it appends and its standard error. The
 * constructor points WINDOWS_HOST at a host folder inside that temporary folder, and each run
 * passes the same value to the child. The tests rely on this: the registry they seed and read is
 * the one the child sees. Dispose restores the earlier value and deletes the folder.
 */
using System.Diagnostics;
using LimitedUserSetup;
using Microsoft.Win32;

namespace WindowsHost.Tests;

/// <summary>
/// 075 run as the program it is, against the registry stand-in: its argument, the desktop program's installation
/// check, the first run's global settings and its log. Local accounts work on Windows only, so here each run ends at
/// its first account step (PlatformNotSupportedException).
/// </summary>
[Collection("WindowsHost")]
public sealed class LimitedUserSetupTests : IDisposable
{
    /// <summary>
    /// The first run writes its global settings under this key, so tests that must skip that step
    /// assert the key is absent.
    /// </summary>
    private const string GLOBAL_POLICIES_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

    /// <summary>
    /// One log file is shared by every run and every test, so RunLimitedUserSetup reads only what
    /// was appended after the length it records.
    /// </summary>
    private static readonly string LogFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixdalin", "DivarIP", "log", "LimitedUserSetup.log");

    private readonly string _folder = Directory.CreateTempSubdirectory("limited-user-").FullName;
    /// <summary>
    /// The value before the test, which Dispose puts back so other tests in the collection see it
    /// unchanged.
    /// </summary>
    private readonly string? _windowsHost = Environment.GetEnvironmentVariable("WINDOWS_HOST");

    public LimitedUserSetupTests()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", Path.Combine(_folder, "host"));
    }

    [Fact]
    public void WithoutArgumentTheDefaultInstallationIsChecked()
    {
        var (exitCode, log, _) = RunLimitedUserSetup();

        Assert.NotEqual(0, exitCode);
        // With no argument the default program path is checked, and no file exists there, so the
        // run fails before it writes any policy.
        Assert.Contains(@"GartevoDesktop is not installed: C:\Program Files\Ixdalin\GartevoDesktop\GartevoDesktop.exe not found.", log);
        Assert.Null(Registry.LocalMachine.OpenSubKey(GLOBAL_POLICIES_PATH));
    }

    [Fact]
    public void FirstRunAppliesTheGlobalSettingsAndCreatesTheUser()
    {
        var desktop = CreateDesktopProgram();

        // The argument name is lowercase here and uppercase in the next test, and both spellings
        // are accepted.
        var (_, log, error) = RunLimitedUserSetup("bvmsdesktoppath=" + desktop);

        Assert.Contains("GartevoDesktop found: " + desktop, log);
        Assert.Equal(0, Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + GLOBAL_POLICIES_PATH, "EnableFirstLogonAnimation", null));
        Assert.Contains("Create limited user LimitedUser", log);
        // The account step throws on this platform, so standard error carries both the exception
        // and the method that raised it.
        Assert.Contains("PlatformNotSupportedException", error);
        Assert.Contains("WindowsUserAccounts.CreateLimitedUser", error);
    }

    [Fact]
    public void LaterRunSetsANewPasswordWithoutTheFirstRunSteps()
    {
        var desktop = CreateDesktopProgram();
        // A profile folder for the user under ProfilesDirectory marks this as a later run; Parent
        // gives the Users folder stored in the registry next.
        var profiles = Directory.CreateDirectory(Path.Combine(_folder, "Users", "LimitedUser")).Parent!.FullName;
        Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList", "ProfilesDirectory", profiles);

        var (_, log, error) = RunLimitedUserSetup("BVMSDESKTOPPATH=" + desktop);

        Assert.Contains("GartevoDesktop found: " + desktop, log);
        Assert.Null(Registry.LocalMachine.OpenSubKey(GLOBAL_POLICIES_PATH));
        Assert.DoesNotContain("Create limited user", log);
        Assert.Contains("WindowsAccountUtils.SetPasswordOfUser", error);
    }

    [Fact]
    public void AnotherArgumentStopsTheProgramBeforeAnyStep()
    {
        // An unknown argument name throws before anything is logged, so the log slice stays empty.
        var (exitCode, log, error) = RunLimitedUserSetup("DESKTOPPATH=" + CreateDesktopProgram());

        Assert.NotEqual(0, exitCode);
        Assert.Contains("NotSupportedException", error);
        Assert.Empty(log);
    }

    /// <summary>
    /// A relative path and several arguments fall back to the default path; another extension is refused.
    /// </summary>
    [Fact]
    public void OnlyOneRootedExePathIsTaken()
    {
        const string NAME = Constants.CommadLineArgument.BVMSDESKTOPPATH;

        // A relative path or two values give null, which means the default path is used; an
        // uppercase or missing .exe extension throws.
        Assert.Null(CommandLineParser.Parse<string>([NAME + "=GartevoDesktop.exe"], NAME));
        Assert.Null(CommandLineParser.Parse<string>([NAME + "=/a/GartevoDesktop.exe", NAME + "=/b/GartevoDesktop.exe"], NAME));
        Assert.Throws<NotSupportedException>(() => CommandLineParser.Parse<string>([NAME + "=/a/GartevoDesktop.EXE"], NAME));
        Assert.Throws<NotSupportedException>(() => CommandLineParser.Parse<string>([NAME + "=/a/GartevoDesktop"], NAME));
    }

    private string CreateDesktopProgram()
    {
        var desktop = Path.Combine(_folder, "GartevoDesktop.exe");
        File.WriteAllText(desktop, string.Empty);
        return desktop;
    }

    /// <summary>
    /// Gives the exit code, the lines the run added to the log and the standard error.
    /// </summary>
    private (int ExitCode, string Log, string Error) RunLimitedUserSetup(params string[] args)
    {
        // Zero when no log exists yet; the Seek below skips everything that earlier runs wrote.
        var logLength = File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
        var program = Path.ChangeExtension(typeof(LimitedUserSetup.Program).Assembly.Location, ".dll");
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = _folder, RedirectStandardError = true, ArgumentList = { program } };
        foreach (var arg in args)
            start.ArgumentList.Add(arg);
        start.Environment["WINDOWS_HOST"] = Path.Combine(_folder, "host");

        using var process = Process.Start(start)!;
        // Standard error is read to the end before waiting, so a full pipe cannot stall the child
        // while this process waits for it to exit.
        var error = process.StandardError.ReadToEnd();
        Assert.True(process.WaitForExit(60000));

        // OpenOrCreate keeps this working when a run writes no log, and ReadWrite sharing allows
        // opening a file that another writer may still hold.
        using var log = new FileStream(LogFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
        log.Seek(logLength, SeekOrigin.Begin);
        return (process.ExitCode, new StreamReader(log).ReadToEnd(), error);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("WINDOWS_HOST", _windowsHost);
        Directory.Delete(_folder, true);
    }
}
