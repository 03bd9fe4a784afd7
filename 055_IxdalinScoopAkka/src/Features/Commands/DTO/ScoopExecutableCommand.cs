/*
 * Runnable command: executable, a single argument string, the component it concerns and a retry
 * count.
 */
namespace Ixdalin.Scoop.Akka.Features.Commands.DTO;

public record ScoopExecutableCommand(string Value, string Arguments, string ComponentName, int RetryTimes)
{
    /// <summary>
    /// Fixes the executable to powershell.exe; retries default to zero.
    /// </summary>
    public static ScoopExecutableCommand NewPowershell(string arguments, string componentName, int retryTimes = 0)
    {
        return new ScoopExecutableCommand(ScoopCommandFactory.PowerShellExec(), arguments, componentName, retryTimes);
    }
};
