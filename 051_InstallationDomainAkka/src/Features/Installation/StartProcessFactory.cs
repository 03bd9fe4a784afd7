/*
 * Builds StartProcess requests, either for component commands or for PowerShell command lines.
 * Each builder chooses which standard streams to redirect and what timeout to apply. The component
 * builders pass the command and its arguments straight through. The helper builders assemble a
 * PowerShell argument string from quoted values and return null when the required name is missing.
 */
using Ixdalin.Foundation.Akka.Commands;
using InstallationDomain.Akka.Features.Installation.DTO;

namespace InstallationDomain.Akka.Features.Installation;

public class StartProcessFactory
{
    /// <summary>
    /// Redirects all three streams. The next method differs only in not redirecting standard
    /// output.
    /// </summary>
    public StartProcess? CreateComponentStartProcess(Guid correlationId,ComponentCommand command, TimeSpan timeout)
    {
        var startProcess = new StartProcess(
            correlationId: correlationId,
            command: command.Command,
            commandArguments: command.Arguments,
            createNoWindow: true,
            useShellExecute: false,
            redirectStandardOutput: true,
            redirectStandardInput: true,
            redirectStandardError: true,
            timeout: timeout
        );

        return startProcess;
    }

    public StartProcess? CreateComponentStartProcessWithoutWait(Guid correlationId, ComponentCommand command, TimeSpan timeout)
    {
        var startProcess = new StartProcess(
            correlationId: correlationId,
            command: command.Command,
            commandArguments: command.Arguments,
            createNoWindow: true,
            useShellExecute: false,
            redirectStandardOutput: false,
            redirectStandardInput: true,
            redirectStandardError: true,
            timeout: timeout
        );

        return startProcess;
    }

    /// <summary>
    /// Runs powershell.exe with every stream redirected, a zero-millisecond timeout and no
    /// correlation id. Both validation builders go through here.
    /// </summary>
    public StartProcess? CreateStartProcessWithOutput(string arguments)
    {
        var startNssm = new StartProcess(
            command: "powershell.exe",
            commandArguments: arguments,
            createNoWindow: true,
            useShellExecute: false,
            redirectStandardOutput: true,
            redirectStandardInput: true,
            redirectStandardError: true,
            timeout: TimeSpan.FromMilliseconds(0)
        );

        return startNssm;
    }

    public StartProcess? CreateStartProcessWithoutOuput(TimeSpan timeout, string? arguments)
    {
        var startNssm = new StartProcess(
            command: "powershell.exe",
            commandArguments: arguments,
            createNoWindow: true,
            useShellExecute: false,
            redirectStandardOutput: false,
            redirectStandardInput: false,
            redirectStandardError: false,
            timeout: timeout
        );

        return startNssm;
    }

    /// <summary>
    /// A null or empty executable yields null. For example, app.exe gives taskkill /IM 'app.exe'
    /// /F, which forcibly ends every process with that image name.
    /// </summary>
    public StartProcess? CreateKillProcessByImageName(TimeSpan timeout, string? executable)
    {
        if (string.IsNullOrEmpty(executable))
        {
            return null;
        }

        string killArguments = "taskkill /IM " + QuoteArgument(executable) + " /F";

        return this.CreateStartProcessWithoutOuput(timeout, killArguments);
    }

    public StartProcess? CreateInstallValidationCommand(string? componentName, bool isInstall, string?  oldVersion)
    {
        if (string.IsNullOrEmpty(componentName))
        {
            return null;
        }

        // isInstall is written as True or False. A null or empty oldVersion quotes to nothing,
        // which leaves a trailing space and one fewer argument.
        string validationArguments = $"selredor-install-validation {isInstall} {QuoteArgument(componentName)} {QuoteArgument(oldVersion)}";

        return this.CreateStartProcessWithOutput(validationArguments);
    }

    public StartProcess? CreateSelfUpdateValidationCommand(string? componentName, string? serviceName, string? oldVersion, TimeSpan startServiceTimeout)
    {
        if (string.IsNullOrEmpty(componentName))
        {
            return null;
        }

        // The timeout is written as TotalSeconds, so 90 seconds becomes 90. An empty service name
        // or version drops out of the argument list in the same way as above.
        string selfValidationArguments = $"selredor-self-update-validation {QuoteArgument(componentName)} {QuoteArgument(serviceName)} {QuoteArgument(oldVersion)} {startServiceTimeout.TotalSeconds}";

        return this.CreateStartProcessWithOutput(selfValidationArguments);
    }

    public StartProcess CreateRebootProcess(TimeSpan timeout)
    {
        // One timeout sets both the shutdown delay and the process limit: 60 seconds gives
        // shutdown.exe -r -f -t 60 with a 60-second limit.
        var killArguments = $"shutdown.exe -r -f -t {timeout.TotalSeconds}";

        return this.CreateStartProcessWithoutOuput(timeout, killArguments);
    }

    /// <summary>
    /// Produces a PowerShell single-quoted literal, doubling any embedded quote, so O'Brien becomes
    /// 'O''Brien'. Null or empty returns an empty string, not ''.
    /// </summary>
    private static string QuoteArgument(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        return "'" + value.Replace("'", "''") + "'";
    }
}
