/*
 * Abstract base for process outcome events, recording whether a start or a kill ran, together with
 * its exit code and output.
 */
namespace Ixdalin.Foundation.Akka.Events
{
    public abstract class ProcessExecuted
    {
        public enum ProcessAction 
        { 
            Start, 

            Kill 
        }

        /// <summary>
        /// Protected, so only derived events construct it; exit code defaults to 0 and output to
        /// null.
        /// </summary>
        protected ProcessExecuted(ProcessAction action, int exitCode = 0, 
            string? standardOut = null, string? standardError = null) 
        { 
            Action = action;
            ExitCode = exitCode;
            StandardError = standardError;
            StandardOut = standardOut;
        }

        public ProcessAction Action { get; }

        public int ExitCode { get; }

        public string? StandardError { get; }

        public string? StandardOut { get; }
    }
}
