/*
 * Builds the command strings that are run through powershell.exe: Scoop install, update, uninstall
 * and cache removal, a git add-and-commit in a bucket directory, and listing installed apps.
 */
namespace Scoop.Akka;

public static class ScoopCommandHelper
{
    public static string UpdateCommand(string componentName)
    => "sudo scoop update " + Quote(componentName) + " --global";

    public static string InstallCommand(string componentName)
      => "sudo scoop install " + Quote(componentName) + " --global";

    public static string UnInstallCommand(string componentName)
        => "sudo scoop uninstall " + Quote(componentName) + " --global";

    public static string CleanCache(string componentName)
        => "sudo scoop cache rm " + Quote(componentName) + " ";

    public static string ScoopUpdate()
        => "sudo scoop update";

    /// <summary>
    /// Two git commands joined with ';', both pointed at targetPath with -C.
    /// </summary>
    public static string SyncRepository(string targetPath)
        => $"sudo git -C {Quote(targetPath)} add . ; sudo git -C {Quote(targetPath)} commit -m 'Repository Sync'";

    public static string GetApp(string matchingText)
        => "sudo scoop list " + Quote(matchingText);

    /// <summary>
    /// Pipes scoop export into ConvertTo-Json so the list comes back as JSON; unlike the others
    /// this has no sudo prefix.
    /// </summary>
    public static string GetInstalledApps()
        => "scoop export | ConvertTo-Json -depth 100";

    public static string StartCommand(string componentName)
        => componentName;

    public static string PowerShellExec() => "powershell.exe";

    /// <summary>
    /// Wraps the value in single quotes and doubles any embedded quote, PowerShell's escape inside
    /// single-quoted strings, so a'b becomes 'a''b'; null or empty passes through unquoted, leaving
    /// the command without that argument.
    /// </summary>
    private static string Quote(string value)
        => string.IsNullOrEmpty(value) ? value : "'" + value.Replace("'", "''") + "'";
}
