/*
 * Builds PowerShell command lines for scoop and git operations and wraps them as
 * ScoopExecutableCommand records. GenerateScoopExecutableCommand picks the builder by command
 * type, most yielding one command and syncBucket yielding two. Each caller-supplied value that
 * reaches a command line passes through Quote first.
 */
using System.Collections.Generic;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;

namespace Ixdalin.Scoop.Akka.Features.Commands;

public static class ScoopCommandFactory
{
    /// <summary>
    /// Install, update, uninstall and cleanCache read arguments[0]; syncBucket reads arguments[0]
    /// and arguments[1], so shorter arrays throw IndexOutOfRangeException. Types without a case
    /// return null rather than an empty sequence.
    /// </summary>
    public static IEnumerable<ScoopExecutableCommand> GenerateScoopExecutableCommand(ScoopCommandType command, string[] arguments, string componentName)
    {
        return command switch
        {
            ScoopCommandType.install => [ScoopExecutableCommand.NewPowershell(Install(arguments[0]), componentName)],
            ScoopCommandType.update => [ScoopExecutableCommand.NewPowershell(Update(arguments[0]), componentName)],
            ScoopCommandType.uninstall => [ScoopExecutableCommand.NewPowershell(Uninstall(arguments[0]), componentName)],
            ScoopCommandType.cleanCache => [ScoopExecutableCommand.NewPowershell(CleanCache(arguments[0]), componentName)],
            ScoopCommandType.scoopUpdate => [ScoopExecutableCommand.NewPowershell(ScoopUpdate(), componentName, 3)],
            ScoopCommandType.syncBucket =>
            [
                ScoopExecutableCommand.NewPowershell(CleanBucket(arguments[0], arguments[1]), componentName),
                ScoopExecutableCommand.NewPowershell(SyncBucket(arguments[1]), componentName)
            ],
            ScoopCommandType.getInstalledApps => [ScoopExecutableCommand.NewPowershell(GetInstalledApps(), componentName)],
            _ => null
        };
    }

    public static string PowerShellExec()
    {
        return "powershell.exe";
    }

    public static string Install(string componentName)
    {
        return $@"sudo scoop install {Quote(componentName)} --global";
    }

    public static string Update(string componentName)
    {
        return $@"sudo scoop update {Quote(componentName)} --global";
    }

    public static string Uninstall(string componentName)
    {
        return $@"sudo scoop uninstall {Quote(componentName)} --global";
    }

    public static string CleanCache(string componentName)
    {
        return $@"sudo scoop cache rm {Quote(componentName)} ";
    }

    public static string ScoopUpdate()
    {
        return @"sudo scoop update";
    }

    public static string CleanBucket(string sourcePath, string targetPath)
    {
        return $"sudo Remove-Item {Quote(targetPath)} -Force -Recurse ; sudo git clone {Quote(sourcePath)} {Quote(targetPath)}";
    }

    public static string SyncBucket(string targetPath)
    {
        return $"sudo git -C {Quote(targetPath)} add . ; sudo git -C {Quote(targetPath)} commit -m 'Repository Sync'";
    }

    /// <summary>
    /// Wraps the value in PowerShell single quotes, doubling the straight quote and the typographic
    /// single-quote characters that PowerShell also accepts as delimiters. Example: O'Neil becomes
    /// 'O''Neil'; null becomes ''.
    /// </summary>
    private static string Quote(string value)
    {
        var escaped = (value ?? string.Empty)
            .Replace("'", "''")
            .Replace("\u2018", "\u2018\u2018")
            .Replace("\u2019", "\u2019\u2019")
            .Replace("\u201A", "\u201A\u201A")
            .Replace("\u201B", "\u201B\u201B");
        return "'" + escaped + "'";
    }

    public static string GetInstalledApps()
    {
        // JSON depth is set to 100 so nested export data is not truncated at ConvertTo-Json's
        // shallow default.
        return @"scoop export | ConvertTo-Json -depth 100";
    }
}
