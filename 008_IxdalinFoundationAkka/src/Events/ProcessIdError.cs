/*
 * ProcessError that also records the id of the process the error concerns; both constructors pass
 * everything else to the base.
 */
namespace Ixdalin.Foundation.Akka.Events
{
    [System.Serializable]
    public class ProcessIdError
        : ProcessError
    {
        /// <summary>
        /// The inner message stays null with this overload.
        /// </summary>
        public ProcessIdError(string message, int processId, int exitCode = 0, 
            string? standardOut = null, string? standardError = null)
            : base(message, exitCode, standardOut, standardError) => ProcessId = processId;


        public ProcessIdError(string message, string? innerMessage, int processId, int exitCode = 0, 
            string? standardOut = null, string? standardError = null)
            : base(message, innerMessage, exitCode, standardOut, standardError) => ProcessId = processId;
        
        public int ProcessId { get; set; }
    }
}
