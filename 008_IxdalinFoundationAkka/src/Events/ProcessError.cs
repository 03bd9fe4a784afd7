/*
 * Mutable serializable error record for a failed process action: a message, an optional inner
 * message, an exit code and captured output.
 */
namespace Ixdalin.Foundation.Akka.Events
{
    [System.Serializable]
    public class ProcessError
    {
        /// <summary>
        /// Leaves every property at its default, so all strings are null and ExitCode is 0.
        /// </summary>
        public ProcessError()
        {
            
        }
        
        public ProcessError(string message, int exitCode = 0, 
            string? standardOut = null, string? standardError = null)
        {
            Message = message;
            ExitCode = exitCode;
            StandardOut = standardOut;
            StandardError = standardError;
        }

        /// <summary>
        /// Same as the other constructor, but also keeps an inner message.
        /// </summary>
        public ProcessError(string message, string? innerMessage, int exitCode = 0,
            string? standardOut = null, string? standardError = null)
        {
            Message = message;
            InnerMessage = innerMessage;
            ExitCode = exitCode;
            StandardOut = standardOut;
            StandardError = standardError;
        }

        public int ExitCode { get; set; }

        public string? StandardOut { get; set; }

        public string? StandardError { get; set; }

        public string? Message { get; set; }

        public string? InnerMessage { get; set; }
    }
}
