/*
 * Manages Windows network drive mappings and connections by running `net use` commands in a hidden
 * PowerShell process and reading what they print. Each public method builds a PowerShell command
 * string and hands it to ExecuteCommandAsync, which starts powershell.exe, waits for it to exit,
 * logs both output streams and returns them with the exit code. A run counts as successful only
 * when the exit code is zero and nothing was written to error output. Passwords reach the child
 * process through its environment rather than through the command text. When a connection fails,
 * the numeric code in the "System error N has occurred." text is returned to the caller.
 */
using Microsoft.Extensions.Logging;
using SelreDor.UI.NetworkFolders.Domain.Interfaces;
using SelreDor.UI.NetworkFolders.Domain.ValueObjects;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace SelreDor.UI.NetworkFolders.Infrastructure;
internal sealed class NetUseProcessService : INetworkDriveService
{
    private readonly ILogger<NetUseProcessService> _logger;

    public NetUseProcessService(ILogger<NetUseProcessService> logger)
    {
        _logger = logger;
    }

    public async Task<NetworkFolderStatus> GetStatusAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        // Piping through findstr keeps only the Status line of the `net use` report, so the OK
        // check below looks at that line alone.
        var psCommand = $"net use {driveLetter.Value}: | findstr \"Status\"";
        var result = await ExecuteCommandAsync(psCommand, cancellationToken);

        if (result.Success)
        {
            // A Status of OK only says the connection is registered, so the cd into the drive root
            // also checks that it can be entered. Status OK with a failing cd gives DOWN.
            if (result.StandardOutput.Contains("OK"))
            {
                psCommand = $"cd '{driveLetter.Value}:'";
                result = await ExecuteCommandAsync(psCommand, cancellationToken);

                if (result.Success)
                {
                    return NetworkFolderStatus.OK;
                }
            }

            return NetworkFolderStatus.DOWN;
        }
        else
        {
            // Only this exact message maps to NOT_MAPPED. Any other failure text gives UNKNOWN.
            return result.ErrorOutput.Contains("The network connection could not be found.")
                ? NetworkFolderStatus.NOT_MAPPED
                : NetworkFolderStatus.UNKNOWN;
        }
    }

    public Task RemoveAsync(DriveLetter driveLetter, CancellationToken cancellationToken)
    {
        // The /y switch answers `net use`'s confirmation prompt, which nobody could answer in the
        // hidden process.
        var psCommand = $"net use /delete {driveLetter.Value}: /y";
        return ExecuteCommandAsync(psCommand, cancellationToken)
                        .ContinueWith(x => x.Result.Success);
    }

    public Task RemoveAsync(NetworkPath networkPath, CancellationToken cancellationToken)
    {
        // The path becomes a single-quoted PowerShell literal, escaped so that quotes inside it
        // cannot end the literal.
        var psCommand = $"net use /delete '{EscapeSingleQuoted(networkPath.Value)}' /y";
        return ExecuteCommandAsync(psCommand, cancellationToken)
                       .ContinueWith(x => x.Result.Success);
    }

    public Task<(bool success, int? errorCode)> TryConnectAsync(NetworkPath path,
                                                              NetworkCredentials credentials,
                                                              CancellationToken cancellationToken)
    {
        // The username goes into a single-quoted PowerShell literal and the password is read from
        // the process environment, so their contents are never expanded. The cd runs only when net
        // use succeeded ($?), so success also means the share is reachable.
        var psCommand = "$password=$env:NETUSE_PASSWORD; " +
                      $"$username='{EscapeSingleQuoted(credentials.Username)}'; " +
                      $"net use '{EscapeSingleQuoted(path.Value)}' /user:$username $password; if ($?) {{ cd '{EscapeSingleQuoted(path.Value)}' }}";

        // A null password becomes empty, so NETUSE_PASSWORD is always set for connect commands.
        return ExecuteCommandAsync(psCommand, credentials.Password ?? string.Empty, cancellationToken)
                                .ContinueWith(x =>
                                {
                                    var output = x.Result;

                                    // The error code is only filled in on failure. For example,
                                    // error output "System error 67 has occurred." yields (false,
                                    // 67).
                                    return (output.Success,
                                            output.Success
                                                ? default(int?)
                                                : GetErrorCode(output.ErrorOutput));
                                });
    }

    public Task<(bool success, int? errorCode)> TryConnectAsync(DriveLetter driveLetter,
                                                              NetworkPath path,
                                                              NetworkCredentials credentials,
                                                              CancellationToken cancellationToken)
    {
        // No cd follows this mapping, so success here reflects only the `net use` result, not
        // whether the share can be browsed.
        var psCommand = "$password=$env:NETUSE_PASSWORD; " +
                       $"$username='{EscapeSingleQuoted(credentials.Username)}'; " +
                       $"net use {driveLetter.Value}: '{EscapeSingleQuoted(path.Value)}' /user:$username $password /persistent:yes";

        return ExecuteCommandAsync(psCommand, credentials.Password ?? string.Empty, cancellationToken)
                        .ContinueWith(x =>
                        {
                            var output = x.Result;

                            return (output.Success,
                                    output.Success
                                        ? default(int?)
                                        : GetErrorCode(output.ErrorOutput));
                        });
    }

    /// <summary>
    /// Commands without credentials pass a null password, so no NETUSE_PASSWORD variable is added.
    /// </summary>
    private Task<ProcessOutput> ExecuteCommandAsync(string arguments, CancellationToken cancellationToken)
        => ExecuteCommandAsync(arguments, null, cancellationToken);

    private async Task<ProcessOutput> ExecuteCommandAsync(string arguments, string password, CancellationToken cancellationToken)
    {
        var process = new Process();

        try
        {
            // Redirecting output requires UseShellExecute to be false, which is the default for
            // ProcessStartInfo on .NET Core and later.
            var processInfo = new ProcessStartInfo()
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = $"powershell.exe",
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            };
            // ArgumentList passes the whole command as one argument, so PowerShell receives it
            // without re-splitting on spaces.
            processInfo.ArgumentList.Add("-Command");
            processInfo.ArgumentList.Add(arguments);
            if (password != null)
            {
                // The variable is set only in the child's environment, where the command reads it
                // as $env:NETUSE_PASSWORD.
                processInfo.Environment["NETUSE_PASSWORD"] = password;
            }

            process.StartInfo = processInfo;
            process.Start();
            // On cancellation WaitForExitAsync throws OperationCanceledException. The process is
            // not killed, and the finally block still disposes the Process object.
            await process.WaitForExitAsync(cancellationToken);

            // Both streams are read to the end after exit, and their text feeds the logs and the
            // ProcessOutput.
            var standardOutput = process.StandardOutput.ReadToEnd();
            var errorOutput = process.StandardError.ReadToEnd();

            if (!string.IsNullOrWhiteSpace(standardOutput))
            {
                _logger.LogInformation("Net use standard output: {output}", standardOutput);
            }

            if (!string.IsNullOrWhiteSpace(errorOutput))
            {
                _logger.LogError("Net use error output: {error}", errorOutput);
            }

            var output = new ProcessOutput(process.ExitCode, standardOutput, errorOutput);
            return output;
        }
        finally
        {
            process?.Dispose();
        }
    }

    /// <summary>
    /// Each ASCII or typographic single quote is doubled, because PowerShell accepts those curly
    /// characters as single quotes and reads a doubled quote as a literal one. For example, a'b
    /// becomes a''b, and null becomes an empty string.
    /// </summary>
    private static string EscapeSingleQuoted(string value)
        => Regex.Replace(value ?? string.Empty, "['\u2018\u2019\u201A\u201B]", "$0$0");

    /// <summary>
    /// Without a "System error" line, text containing "Cannot find path" (as printed by a failing
    /// cd) gives 53. Anything else gives -1.
    /// </summary>
    private static int GetErrorCode(string errorOutput)
    {
        var match = _errorRegex.Match(errorOutput);
        if (!match.Success)
        {
            if (errorOutput.Contains("Cannot find path"))
            {
                return 53;
            }

            return -1;
        }

        // The group captures the text between "System error " and " has occurred.". int.Parse
        // throws if that text is not an integer.
        return int.Parse(match.Groups[1].Value);
    }

    /// <summary>
    /// This property builds a new Regex on every access.
    /// </summary>
    private static Regex _errorRegex => new Regex(@"System error (.*) has occurred.");

    private sealed record ProcessOutput(int ExitCode, string StandardOutput, string ErrorOutput)
    {
        /// <summary>
        /// An exit code of zero with warnings or any other text on standard error still counts as
        /// failure.
        /// </summary>
        public bool Success => 0.Equals(ExitCode) && string.IsNullOrWhiteSpace(ErrorOutput);
    }
}
