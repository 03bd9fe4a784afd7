using Akka.Actor;
using Akka.Event;
using Akka.Util.Internal;
using Ixdalin.WindowsPlatform.Akka.Exceptions;
using Ixdalin.WindowsPlatform.Akka.Messages.Commands;
using Ixdalin.WindowsPlatform.Akka.Messages.Events;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdalin.WindowsPlatform.Akka.Services
{
    /// <summary>
    /// Service to handle calls to the Device Console (DevCon), extending the base CallService.
    /// Provides synchronous and asynchronous methods to execute DevCon commands 
    /// via a process that utilizes DevCon on Windows.
    /// </summary>
    public class CallDevConService(IUntypedActorContext context) : CallService(context)
    {
        #region Fields

        private string _tempExePath;
        private ProcessStartInfo _processStartInfo;
        private Task<string> _standardOutputTask;
        private Task<string> _standardErrorTask;
        private readonly string COMMAND_FILE = "devcon.exe";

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

            // Extract embedded devcon.exe to a temporary file
            char subNamespace = '.';
            // The last namespace segment is dropped and the file name appended. For example,
            // Ixdalin.WindowsPlatform.Akka.Services becomes
            // "Ixdalin.WindowsPlatform.Akka.devcon.exe". Moving the class to a namespace of
            // different depth changes the resource name looked up.
            string subPath = string.Join(subNamespace, GetType().Namespace?.Split(subNamespace)[..^1]) + $".{COMMAND_FILE}";
            // Each execution gets its own temp folder named after ExecutionId, so concurrent
            // executions never share one extracted copy.
            _tempExePath = Path.Combine(Path.GetTempPath(), ProcessSystemCall.ExecutionId.ToString(), COMMAND_FILE);

            try
            {
                using Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(subPath) ?? throw new FileNotFoundException("Embedded EXE resource not found.");
                // The folder must exist before File.Create. CreateDirectory does nothing if it
                // already exists.
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), ProcessSystemCall.ExecutionId.ToString()));
                using FileStream fileStream = File.Create(_tempExePath);
                stream.CopyTo(fileStream);

                // Add the normal attribute to the extracted file
                File.SetAttributes(_tempExePath, File.GetAttributes(_tempExePath) | FileAttributes.Normal);
            }
            catch (System.Exception exception)
            {
                // Any extraction failure, including a missing resource, is rethrown as
                // PlatformContextException so the supervising strategy can log it, retry and fall
                // back.
                throw new PlatformContextException(ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, Context, exception, ProcessSystemCall.ReturnErrorOutput ? "Error in initialization" : null);
            }

            // Configure the process to run the extracted devcon.exe
            _processStartInfo = new ProcessStartInfo()
            {
                FileName = _tempExePath, // Path to the extracted exe
                UseShellExecute = false,
                RedirectStandardOutput = ProcessSystemCall.ReturnOutput,
                RedirectStandardError = ProcessSystemCall.ReturnWarningOutput || ProcessSystemCall.ReturnErrorOutput,
                CreateNoWindow = !ProcessSystemCall.CreateWindow,
                Verb = ProcessSystemCall.AdministratorRights ? "runas" : string.Empty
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

            // Unlike CMD there is no leading switch: the command is the first argument to
            // devcon.exe and must be added before arguments and parameters.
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
                // Parameter and value form a single entry. For example, "-n" and "5" are passed as
                // one quoted token "-n 5".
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
            // Timeout is in milliseconds. If the process is still running once it elapses, it is
            // killed and its non-zero exit code is reported as an error.
            if (!process.WaitForExit(ProcessSystemCall.Timeout))
            {
                process.Kill();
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

            // If the token cancels before the process exits, the process is killed, the await
            // throws OperationCanceledException and no output is generated.
            using CancellationTokenSource cts = new(ProcessSystemCall.Timeout);
            CancellationToken ct = cts.Token;

            try
            {
                await process.WaitForExitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                process.Kill();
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

            // Start returns false when no new process was started, and the loop repeats until one
            // is.
            while (!process.Start())
            {
                Log.Debug("[{CorrelationId}][{ExecutionId}] Waiting to command start execute...", ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId);
            }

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

            // Each stream is read, from process start, only when it was redirected, because reading
            // a stream that was not redirected throws InvalidOperationException.
            string standardOutput = _standardOutputTask.GetAwaiter().GetResult(); // Out 
            string logMessage = _standardErrorTask.GetAwaiter().GetResult();  // Warning or Err 

            if (!string.IsNullOrEmpty(standardOutput))
            {
                processedSystemCall.SetStandardOutput(standardOutput);
                Log.Info("[{CorrelationId}][{ExecutionId}] Output content: {content}", ProcessSystemCall.CorrelationId, ProcessSystemCall.ExecutionId, standardOutput);
            }

            // Exit code 0 keeps any stderr text as a warning. Any other code throws with stderr as
            // the inner exception message. "Error in command" is passed only when
            // ReturnErrorOutput is set.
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

        /// <summary>
        /// Releases the resources used by the object, including the temporary file created for DevCon execution.
        /// </summary>
        public override void Dispose()
        {
            // The file is deleted before the folder because a non-recursive Directory.Delete
            // succeeds only on an empty folder. Both paths depend on ExecutionId, so it must still
            // match the value used in Initialize.
            File.Delete(_tempExePath);
            Directory.Delete(Path.Combine(Path.GetTempPath(), ProcessSystemCall.ExecutionId.ToString()));
        }

        #endregion Protected methods
    }
}
