/*
 * Builds StartProcess commands with fixed flag combinations, plus the PowerShell argument lines
 * for killing a process by image name, validating an install or self-update, and rebooting. As the
 * rebuild in ProcessService shows, the positional flags after file name and arguments are: no
 * window, shell execute, wait for exit, redirect standard output and redirect standard error,
 * followed by the timeout.
 */
using System;
using Ixdalin.Foundation.Akka.Commands;
using SharedDomain;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Services;

public class StartProcessFactory
{
    public StartProcess CreateComponentStartProcess(Guid requestId, ComponentCommand command, Timeout timeout)
    {
        // Hidden window, no shell execute, waits for exit with both streams redirected, bounded by
        // the given timeout; the no-wait variant below differs only in not waiting.
        return new StartProcess(requestId, command.Value, command.Arguments, true, false, true, true, true, timeout.Duration);
    }

    public StartProcess CreateComponentStartProcessWithoutWait(Guid requestId, ComponentCommand command, Timeout timeout)
    {
        return new StartProcess(requestId, command.Value, command.Arguments, true, false, false, true, true, timeout.Duration);
    }

    public StartProcess CreateStartProcessWithOutput(string arguments)
    {
        // Waits and captures output, with a zero timeout.
        return new StartProcess("powershell.exe", arguments, true, false, true, true, true, TimeSpan.FromMilliseconds(0));
    }

    public StartProcess CreateStartProcessWithoutOuput(Timeout timeout, string arguments)
    {
        // Starts PowerShell hidden, without waiting or redirecting, using the given timeout.
        return new StartProcess("powershell.exe", arguments, true, false, false, false, false, timeout.Duration);
    }

    public StartProcess CreateKillProcessByImageName(Timeout timeout, string executable)
    {
        if (string.IsNullOrEmpty(executable))
        {
            // Returning null lets callers skip an empty executable name.
            return null;
        }

        string arguments = "taskkill /IM " + QuoteArgument(executable) + " /F";
        return CreateStartProcessWithoutOuput(timeout, arguments);
    }

    public StartProcess CreateInstallValidationCommand(string componentName, bool isInstall, string oldVersion)
    {
        if (string.IsNullOrEmpty(componentName))
        {
            return null;
        }

        // isInstall is written as True or False. An empty oldVersion passes through QuoteArgument
        // unchanged, leaving an empty slot in the line.
        string arguments = $"selredor-install-validation {isInstall} {QuoteArgument(componentName)} {QuoteArgument(oldVersion)}";
        return CreateStartProcessWithOutput(arguments);
    }

    public StartProcess CreateSelfUpdateValidationCommand(string componentName, string serviceName, string oldVersion, TimeSpan startServiceTimeout)
    {
        if (string.IsNullOrEmpty(componentName))
        {
            return null;
        }

        string arguments = $"selredor-self-update-validation {QuoteArgument(componentName)} {QuoteArgument(serviceName)} {QuoteArgument(oldVersion)} {startServiceTimeout.TotalSeconds}";
        return CreateStartProcessWithOutput(arguments);
    }

    public StartProcess CreateRebootProcess(Timeout timeout)
    {
        // The flags mean restart (-r), forced (-f), after the timeout's duration in seconds (-t).
        string arguments = $"shutdown.exe -r -f -t {timeout.Duration.TotalSeconds}";
        return CreateStartProcessWithoutOuput(timeout, arguments);
    }

    private static string QuoteArgument(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Wraps the value in single quotes and doubles any embedded quote, so it's becomes
        // 'it''s', which PowerShell reads as one literal string.
        return "'" + value.Replace("'", "''") + "'";
    }
}
