/*
 * Runs operating-system process commands inside an actor. It can start a program, kill a process
 * by id, or kill every process with a given name, and each outcome becomes a success or error
 * result appended to a shared list. OnMessageAsync dispatches each command and records its
 * results. OnSequenceExecuted then sends the whole list to the sequence sender, together with the
 * id of the last command handled. When output is redirected, StartProcess begins reading it into
 * fields that CreateStartProcessEvent later waits on, so the two must run in that order for the
 * same command. Killing by name goes through the kill-by-id path once for each matching process.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation.Akka.Commands;
using Ixdalin.Foundation.Akka.Events;
using Ixdalin.Foundation.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ixdalin.Foundation.Akka.Actors
{
    /// <summary>
    /// Class ProcessActor.
    /// Implements the <see cref="SequencerActor{ProcessCommand, ProcessSequence}" />
    /// </summary>
    /// <seealso cref="SequencerActor{ProcessCommand, ProcessSequence}" />
    public class ProcessActor : SequencerActor<ProcessCommand, ProcessSequence>
    {
        /// <summary>
        /// The name.
        /// </summary>
        public const string Name = "ProcessActor";

        private readonly ILoggingAdapter _log;
        /// <summary>
        /// Holds the results of every handled command, in handling order. Each failure is stored as
        /// an error entry rather than thrown, so the reply sent in OnSequenceExecuted reports every
        /// command.
        /// </summary>
        private readonly List<Result<ProcessExecuted, ProcessError>> _events;
        /// <summary>
        /// Overwritten by each incoming command, so the reply carries the id of the last command
        /// handled.
        /// </summary>
        private Guid _requesterId;
        /// <summary>
        /// Pending reads of redirected output, set by StartProcess and consumed by
        /// CreateStartProcessEvent; a field stays null when its stream is not redirected.
        /// </summary>
        private Task<string> _standardOut;
        private Task<string> _standardError;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessActor"/> class.
        /// </summary>
        public ProcessActor()
        {
            _log = Context.GetLogger();
            _events = new List<Result<ProcessExecuted, ProcessError>>();
        }

        /// <summary>
        /// Creates the props.
        /// </summary>
        /// <value>The props.</value>
        public static Props Props => global::Akka.Actor.Props.Create(() => new ProcessActor());

        /// <summary>
        /// Executed the on message asynchronous operation.
        /// </summary>
        /// <param name="message">The message.</param>
        protected override void OnMessageAsync(ProcessCommand message)
        {
            // The id is stored before dispatch, so even unsupported commands update it.
            _requesterId = message.Id;
            switch (message)
            {
                case StartProcess start:
                    {
                        _log.Info($"Executing a new Start Process command. FileName: {start.FileName} - Arguments: {start.Arguments}");
                        // May call itself again for retriable commands; on success the Ok value is
                        // the started Process, which may still be running.
                        var startProcessResult = StartProcess(start);
                        if (startProcessResult.IsOk)
                        {
                            // Blocks until the redirected streams reach their end, then builds the
                            // event from the captured output and the exit code.
                            var processExecuted = CreateStartProcessEvent(start, startProcessResult.Ok);

                            // Logging process starts output and error.
                            if (!string.IsNullOrEmpty(processExecuted.StandardOut))
                            {
                                _log.Info(processExecuted.StandardOut);
                            }
                            if (!string.IsNullOrEmpty(processExecuted.StandardError))
                            {
                                _log.Info(processExecuted.StandardError);
                            }

                            // Add event to produced events list.
                            _events.Add(Result.Ok<ProcessExecuted, ProcessError>(processExecuted));
                        }
                        else
                        {
                            // log message
                            var flattenedMessages = startProcessResult.Error.FlattenedMessages();
                            // The flattened messages of the start exception give the readable
                            // detail; the full message and stack trace go into the event's second
                            // field instead.
                            var messageOut = $"Process {start.FileName} could not be started.\nError detail: {flattenedMessages}";
                            _log.Info(messageOut);

                            // add event
                            var startProcessFailEvt = new ProcessNameError(
                                messageOut,
                                $"Message: {startProcessResult.Error.Message} Stack trace: {startProcessResult.Error.StackTrace}",
                                start.FileName,
                                0,
                                null,
                                null
                                );

                            // A failed start is recorded with exit code 0 and no output, the same
                            // exit code a successful run without a wait reports.
                            _events.Add(Result.Error<ProcessExecuted, ProcessError>(startProcessFailEvt));
                        }
                        break;
                    }

                case KillProcessById killByProcessId:
                    {
                        _log.Info($"Executing a new Kill Process command. ProcessId: {killByProcessId.ProcessId} - TimeOut: {killByProcessId.Timeout}");
                        // The specific kill result is rewrapped below into the common
                        // ProcessExecuted and ProcessError types so it fits the shared list.
                        var killResult = KillProcessById(killByProcessId.ProcessId, killByProcessId.Timeout);
                        _log.Info($"Kill Process command executed.");

                        var @event = killResult.IsOk ? Result.Ok<ProcessExecuted, ProcessError>(killResult.Ok) : Result.Error<ProcessExecuted, ProcessError>(killResult.Error);
                        _events.Add(@event);
                        break;
                    }
                case KillProcessesByName killByProcessName:
                    {
                        _log.Info($"Executing a new Kill Process command. Machine: {killByProcessName.MachineName} -  ProcessId: {killByProcessName.ProcessName} - TimeOut: {killByProcessName.Timeout}");
                        var killResult = KillProcessByName(killByProcessName.ProcessName, killByProcessName.MachineName, killByProcessName.Timeout);
                        _log.Info($"Kill Process command executed.");

                        // KillProcessByName is a lazy iterator, so the processes are actually
                        // killed while this loop enumerates it; if no process matches, nothing is
                        // added.
                        foreach (var item in killResult)
                        {
                            var @event = item.IsOk ? Result.Ok<ProcessExecuted, ProcessError>(item.Ok) : Result.Error<ProcessExecuted, ProcessError>(item.Error);
                            _events.Add(@event);
                        }

                        break;
                    }
                default:
                    {
                        // Not supported command message...
                        var cause = $"command {message} is not supported?";
                        _log.Warning(cause);
                        // Unsupported commands still produce an error entry with exit code 0, so
                        // the reply accounts for them.
                        var ex = Result.Error<ProcessExecuted, ProcessError>(new ProcessError(cause, 0, null, null));
                        _events.Add(ex);
                        break;
                    }
            }
        }

        /// <summary>
        /// Executed the on sequence executed.
        /// </summary>
        protected override void OnSequenceExecuted()
        {
            _log.Info($"OnSequenceExecuted: {_events}");
            // The list instance itself is passed in the reply, along with the last command's id.
            SequenceSender.Tell(new ProcessSequenceExecuted(_requesterId, _events));
        }

        private Result<Process, Exception> StartProcess(StartProcess start)
        {
            try
            {
                _log.Info("StartProcess, creating a start info.");
                var startInfo = new ProcessStartInfo
                {
                    FileName = start.FileName,
                    Arguments = start.Arguments,
                    CreateNoWindow = start.CreateNoWindow, // Change this if you want to start an application with GUI.
                    UseShellExecute = start.UseShellExecute, // Set UseShellExecute to false if you want to redirecting standard output, standard input, or standard error.
                    RedirectStandardOutput = start.RedirectStandardOutput,
                    RedirectStandardError = start.RedirectStandardError
                };

                _log.Info("Executing Process.Start.");
                // When output is redirected, the reads must start right after Start so they
                // collect everything the child writes.
                var proc = Process.Start(startInfo);
                // Redirected output is read while the process runs, so a child that fills the pipe is not blocked.
                _standardOut = start.RedirectStandardOutput ? proc.StandardOutput.ReadToEndAsync() : null;
                _standardError = start.RedirectStandardError ? proc.StandardError.ReadToEndAsync() : null;

                // Prepare return state.
                if (start.WaitForExit)
                {
                    // The timeout is truncated to whole milliseconds, so anything under 1 ms
                    // becomes 0 and means wait without limit; for example, 0.4 ms gives 0 and an
                    // unbounded WaitForExit.
                    if (((int)start.Timeout.TotalMilliseconds).Equals(0))
                    {
                        // if not finite timeout value always wait for exit...
                        proc.WaitForExit();
                    }
                    else
                    {
                        // WaitForExit returns false when the limit passes, for example after 5000
                        // ms for a 5 s timeout; the whole process tree is then killed before
                        // reporting or retrying.
                        if (proc.WaitForExit((int)start.Timeout.TotalMilliseconds) == false)
                        {
                            // the processes is running and we give a chance to kill it.
                            proc.Kill(true);

                            var msg = $"Process => FileName: {start.FileName} - Arguments: {start.Arguments} Timeout Expired";
                            _log.Info(msg);
                            if (start is StartProcessWithRetry retryProc && retryProc.IsRetriable)
                            {
                                // The retry restarts the program from scratch and replaces the
                                // output reads with new ones; the recursion ends once IsRetriable
                                // turns false.
                                return StartProcess(retryProc.DecreaseRetryTimes());
                            }
                            else
                            {
                                return Result.Error<Process, Exception>(new Exception(msg));
                            }
                        }
                    }
                }

                // Without WaitForExit the process is returned while it may still be running.
                return Result.Ok(proc);
            }
            catch (Exception ex)
            {
                var messageOut = ex.FlattenedMessages();
                _log.Error(messageOut);

                // Exceptions thrown while starting or waiting follow the same retry rule as a
                // timeout.
                if (start is StartProcessWithRetry retryProcStartException && retryProcStartException.IsRetriable)
                {
                    return StartProcess(retryProcStartException.DecreaseRetryTimes());
                }
                else
                {
                    return Result.Error<Process, Exception>(ex);
                }
            }
        }

        /// <summary>
        /// Line breaks are removed rather than replaced, so output "a\nb\n" on a platform whose
        /// newline is "\n" becomes "ab". If the process has not exited yet, the exit code is
        /// reported as 0.
        /// </summary>
        private ProcessExecuted CreateStartProcessEvent(StartProcess start, Process process)
        {
            string stdOut = null;
            if (start.RedirectStandardOutput)
            {
                // Blocks the actor until the child closes its standard output, normally when it
                // exits.
                stdOut = _standardOut.GetAwaiter().GetResult();
                if (!string.IsNullOrEmpty(stdOut))
                {
                    stdOut = stdOut.Replace(System.Environment.NewLine, "");
                }
            }

            string stdErr = null;
            if (start.RedirectStandardError)
            {
                stdErr = _standardError.GetAwaiter().GetResult();
                if (!string.IsNullOrEmpty(stdErr))
                {
                    stdErr = stdErr.Replace(System.Environment.NewLine, "");
                }
            }

            var exitCode = 0;
            if (process.HasExited)
            {
                exitCode = process.ExitCode;
            }

            return new StartProcessExecuted(start.FileName, start.Arguments, exitCode, stdOut, stdErr);
        }

        private Result<KillProcessByIdExecuted, ProcessIdError> KillProcessById(int processId, TimeSpan timeout)
        {
            try
            {
                // A process that cannot be found yields an error result with exit code 0 instead
                // of an exception.
                if (ProcessHelper.TryGetProcessById(processId, out var proc))
                {
                    proc.Kill();
                    // The wait is bounded by the truncated timeout, and its result is ignored, so
                    // the process may still be exiting when its exit code is read.
                    proc.WaitForExit((int)timeout.TotalMilliseconds);

                    // results
                    string stdOut = null;
                    // StartInfoOf returns a default start info for processes not started here, in
                    // which nothing is redirected, so no read is attempted for them.
                    if (StartInfoOf(proc).RedirectStandardOutput)
                    {
                        stdOut = proc.StandardOutput.ReadToEnd();
                        if (!string.IsNullOrEmpty(stdOut))
                        {
                            _log.Info(stdOut);
                        }
                    }

                    string stdErr = null;
                    if (StartInfoOf(proc).RedirectStandardError)
                    {
                        stdErr = proc.StandardError.ReadToEnd();
                        if (!string.IsNullOrEmpty(stdErr))
                        {
                            _log.Error(stdErr);
                        }
                    }

                    // ExitCodeOf supplies -1 where the exit code cannot be read.
                    var processResult = new KillProcessByIdExecuted(processId, ExitCodeOf(proc), stdOut, stdErr);
                    return Result.Ok<KillProcessByIdExecuted, ProcessIdError>(processResult);
                }
                else
                {
                    return Result.Error<KillProcessByIdExecuted, ProcessIdError>(new ProcessIdError("process does not exist", processId, 0, null, null));
                }
            }
            catch (Exception ex)
            {
                var messageOut = ex.FlattenedMessages();
                _log.Error(messageOut ?? "");
                // Every exception is reported as "process does not exist", with the real message
                // and stack trace in the second argument.
                return Result.Error<KillProcessByIdExecuted, ProcessIdError>(new ProcessIdError("process does not exist", $"Message: {ex.Message} Stack trace: {ex.StackTrace}", processId, 0, null, null));
            }
        }

        /// <summary>
        /// StartInfo throws for a process that this object did not start, such as one found by its
        /// id; nothing of such a process is redirected.
        /// </summary>
        private static ProcessStartInfo StartInfoOf(Process process)
        {
            try
            {
                return process.StartInfo;
            }
            catch (InvalidOperationException)
            {
                return new ProcessStartInfo();
            }
        }

        /// <summary>
        /// Off Windows the exit code of a process that this object did not start is unknown; a
        /// killed one then gives -1, as Windows gives for a process ended by Kill.
        /// </summary>
        private static int ExitCodeOf(Process process)
        {
            try
            {
                return process.ExitCode;
            }
            catch (InvalidOperationException)
            {
                return -1;
            }
        }

        /// <summary>
        /// An empty or null machine name queries the local machine. Each match is killed in turn
        /// with the full timeout, so three matches with a 2 s timeout can take up to 6 s.
        /// </summary>
        private IEnumerable<Result<KillProcessByNameExecuted, ProcessNameError>> KillProcessByName(string processName, string machineName, TimeSpan timeout)
        {
            var processes = string.IsNullOrEmpty(machineName) ? Process.GetProcessesByName(processName) : Process.GetProcessesByName(processName, machineName);
            _log.Info($"processName:{processName} number of found processes: {processes.Length}");

            foreach (var process in processes)
            {
                _log.Info($"process name: {process.ProcessName}, machine name: {process.MachineName}");
                var result = KillProcessById(process.Id, timeout);
                if (result.IsOk)
                {
                    yield return Result.Ok<KillProcessByNameExecuted, ProcessNameError>(new KillProcessByNameExecuted(process.ProcessName, result.Ok.ExitCode, result.Ok.StandardOut, result.Ok.StandardError));
                }
                else
                {
                    var messageOut = $"could not kill process name: {process.ProcessName}, machine name: {process.MachineName}";
                    _log.Warning(messageOut);
                    // The inner message, exit code and output of the failed kill-by-id result are
                    // carried over under the process name.
                    yield return Result.Error<KillProcessByNameExecuted, ProcessNameError>(new ProcessNameError(messageOut, result.Error.InnerMessage, process.ProcessName, result.Error.ExitCode, result.Error.StandardOut, result.Error.StandardError));
                }
            }
        }
    }
}
