using Akka.Actor;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.WindowsPlatform.Akka.Exceptions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to execute Windows Command Prompt (CMD) commands, extending the base CallService.
    /// Provides synchronous and asynchronous methods to execute commands 
    /// via CMD on a Windows environment.
    /// </summary>
    public class CallCmdService(IUntypedActorContext context) : CallService(context)
    {
        #region Fields

        private const string COMMAND_FILE = "CMD.exe";
        private ProcessStartInfo _processStartInfo;
        private Task<string> _standardOutputTask;
        private Task<string> _standardErrorTask;

        #endregion Fields

        #region Protected methods

        /// <summary>
        /// Initializes the command execution environment by setting up process start info.
        /// This method must be called before any command execution to ensure that the command 
        /// execution environment is properly configured.
        /// </summary>
        /// <returns>
        /// The <see cref="ICallService"/> instance, allowing method chaining for further command setup.
        /// </returns>
        protected override ICallService Initialize()
        {
            base.Initialize();

            // A new start info is built on every initialization, so flags from one call do not
            // carry into the next. Stderr is redirected if either warnings or errors are
            // requested, because both are read from the same stream. "/C" comes first so CMD runs
            // what follows and then exits.
            _processStartInfo = new ProcessStartInfo
            {
                FileName = COMMAND_FILE,
                UseShellExecute = false,
                RedirectStandardOutput = ProcessSystemCall.ReturnOutput,
                RedirectStandardError = ProcessSystemCall.ReturnWarningOutput || ProcessSystemCall.ReturnErrorOutput,
                CreateNoWindow = !ProcessSystemCall.CreateWindow,
                Verb = ProcessSystemCall.AdministratorRights ? "runas" : string.Empty,
                ArgumentList = { "/C" }
            };

            return this;
        }

        /// <summary>
        /// Sets the command to be executed by adding the command to the argument list. 
        /// This is typically called after initialization and before adding arguments and parameters.
        /// </summary>
        /// <returns>
        /// The <see cref="ICallService"/> instance, allowing method chaining for further command setup.
        /// </returns>
        protected override ICallService SetCommand()
        {
            base.SetCommand();

            // ArgumentList passes each entry as a separate, individually quoted token. The command
            // must therefore be added right after "/C" and before arguments and parameters.
            _processStartInfo.ArgumentList.Add(ProcessSystemCall.Command);

            return this;
        }

        /// <summary>
        /// Adds additional arguments to the command. Arguments are added to the command line 
        /// for execution. This method should be called after the command has been set, but before parameters are added.
        /// </summary>
        /// <returns>
        /// The <see cref="ICallService"/> instance, allowing method chaining for further command setup.
        /// </returns>
        protected override ICallService AddArguments()
        {
            base.AddArguments();

            // A null argument list is skipped. Each argument becomes its own entry through
            // ToString.
            ProcessSystemCall?.Arguments?.ForEach(argument =>
            {
                _processStartInfo.ArgumentList.Add(argument.ToString());
            });

            return this;
        }

        /// <summary>
        /// Adds additional parameters to the command. Parameters are added to the command line 
        /// for execution. This method should be called after the command and arguments have been set.
        /// </summary>
        /// <returns>
        /// The <see cref="ICallService"/> instance, allowing method chaining for further command setup.
        /// </returns>
        protected override ICallService AddParameters()
        {
            base.AddParameters();

            ProcessSystemCall?.Parameters?.ForEach(parameter =>
            {
                // Parameter and value are joined into one entry, so they reach the command as a
                // single token. For example, "-n" and "5" become "-n 5", which is quoted because
                // it contains a space.
                _processStartInfo.ArgumentList.Add($"{parameter.Parameter} {parameter.Value}");
            });

            return this;
        }

        /// <summary>
        /// Executes the command synchronously and returns the processed system call result.
        /// </summary>
        /// <returns>
        /// A <see cref="ProcessedSystemCall"/> representing the result of the executed command.
        /// </returns>
        public override ProcessedSystemCall Execute()
        {
            base.Execute();

            using Process process = CreateProcess();
            // Timeout is in milliseconds. If the process is still running once it elapses, the
            // process tree is killed and its non-zero exit code is reported as an error.
            if (!process.WaitForExit(ProcessSystemCall.Timeout))
            {
                process.Kill(true);
                process.WaitForExit();
            }

            return GenerateOutput(process);
        }

        /// <summary>
        /// Executes the command asynchronously and returns the processed system call result.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation, with a result of type <see cref="ProcessedSystemCall"/>.
        /// </returns>
        public override async Task<ProcessedSystemCall> ExecuteAsync()
        {
            await base.ExecuteAsync();

            using Process process = CreateProcess();

            // The token cancels after Timeout milliseconds. If that happens before exit, the
            // process tree is killed, the await throws OperationCanceledException and no output
            // is generated.
            using CancellationTokenSource cts = new(ProcessSystemCall.Timeout);
            CancellationToken ct = cts.Token;

            try
            {
                await process.WaitForExitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                process.Kill(true);
                throw;
            }

            return GenerateOutput(process);
        }

        /// <summary>
        /// Method to create the <see cref="Process"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="Process"/>.
        /// </returns>
        private Process CreateProcess()
        {
            Process process = new()
            {
                StartInfo = _processStartInfo
            };

            // Start returns false when no new process was started, and the loop keeps calling it
            // until one is.
            while (!process.Start())
            {
                Log.Debug("[{CorrelationId}][{ExecutionId}] Waiting to command start execute...", ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId);
            }

            // Each stream is read while the process runs, and only when it was redirected,
            // because reading a stream that was not redirected throws InvalidOperationException.
            _standardOutputTask = ProcessSystemCall.ReturnOutput ? process.StandardOutput.ReadToEndAsync() : Task.FromResult(string.Empty);
            _standardErrorTask = ProcessSystemCall.ReturnWarningOutput || ProcessSystemCall.ReturnErrorOutput ? process.StandardError.ReadToEndAsync() : Task.FromResult(string.Empty);

            return process;
        }

        /// <summary>
        /// Generates the output from the process execution, capturing standard output and error details.
        /// </summary>
        /// <param name="process">The currently running process.</param>
        /// <returns>
        /// A <see cref="ProcessedSystemCall"/> containing the command's output, warnings, and error information.
        /// </returns>
        private ProcessedSystemCall GenerateOutput(Process process)
        {
            ProcessedSystemCall processedSystemCall = new(ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId);

            // The streams were read from the start of the process, and only when redirected.
            string standardOutput = _standardOutputTask.GetAwaiter().GetResult(); // Out 
            string logMessage = _standardErrorTask.GetAwaiter().GetResult();  // Warning or Err 

            if (!string.IsNullOrEmpty(standardOutput))
            {
                processedSystemCall.SetStandardOutput(standardOutput);
                Log.Info("[{CorrelationId}][{ExecutionId}] Output content: {content}", ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, standardOutput);
            }

            // Exit code 0 means success, and any stderr text is kept as a warning. Any other code
            // throws with stderr as the inner exception message. "Error in command" is passed only
            // when ReturnErrorOutput is set.
            if (0.Equals(process.ExitCode))
            {
                if (!string.IsNullOrEmpty(logMessage))
                {
                    processedSystemCall.SetWarningOutput(logMessage);
                    Log.Warning("[{CorrelationId}][{ExecutionId}] Warning content: {content}", ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, logMessage);
                }
            }
            else
            {
                throw new PlatformContextException(ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, Context, new(logMessage), ProcessSystemCall.ReturnErrorOutput ? "Error in command" : null);
            }

            return processedSystemCall;
        }

        #endregion Protected methods
    }
}
