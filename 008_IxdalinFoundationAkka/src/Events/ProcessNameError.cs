/*
 * ProcessError that also records the file name involved, throwing on a null or empty name in
 * either constructor.
 */
using Ixdalin.Foundation.Akka.Events;

using System;

namespace Ixdalin.Foundation.Akka.Events
{
    [Serializable]
    public class ProcessNameError : ProcessError
    {
        public ProcessNameError(string message, string fileName, int exitCode = 0,
            string? standardOut = null, string? standardError = null)
            : base(message, exitCode, standardOut, standardError)
        {
            FileName = fileName.ThrowIfNullOrEmpty();
        }

        public ProcessNameError(string message, string? innerMessage, string fileName, int exitCode = 0,
            string? standardOut = null, string? standardError = null)
            : base(message, innerMessage, exitCode, standardOut, standardError)
        {
            FileName = fileName.ThrowIfNullOrEmpty();
        }

        /// <summary>
        /// The setter allows later assignment of any value; only the constructors enforce a
        /// non-empty name.
        /// </summary>
        public string FileName { get; set; }
    }
}
