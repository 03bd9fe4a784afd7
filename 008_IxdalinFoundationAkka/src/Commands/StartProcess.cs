/*
 * Serializable command describing how to launch a process: the file, its arguments, and flags for
 * window creation, shell execution, waiting for exit and redirecting output and error. Equality,
 * hashing and ToString rest on FileName and Arguments alone. Two starts of the same command line
 * with different flags or Ids therefore compare equal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public class StartProcess
        : ProcessCommand
        , IEquatable<StartProcess>
    {
        /// <summary>
        /// JSON deserialization uses this constructor to keep the sender's Id; the other
        /// constructor makes a new one.
        /// </summary>
        [JsonConstructor]
        public StartProcess(Guid id,
            string fileName,
            string? arguments = default,
            bool createNoWindow = true,
            bool useShellExecute = false,
            bool waitForExit = false,
            bool redirectStandardOutput = false,
            bool redirectStandardError = false,
            TimeSpan timeout = default)
            : base(id, timeout)
        {
            // A null or empty file name throws here; the other fields take the given values
            // unchanged, and timeout defaults to zero.
            FileName = fileName.ThrowIfNullOrEmpty();
            Arguments = arguments;
            CreateNoWindow = createNoWindow;
            UseShellExecute = useShellExecute;
            WaitForExit = waitForExit;
            RedirectStandardError = redirectStandardError;
            RedirectStandardOutput = redirectStandardOutput;
        }

        /// <summary>
        /// The defaults create no window, skip the shell, and neither wait nor redirect.
        /// </summary>
        public StartProcess(string fileName,
            string? arguments = default,
            bool createNoWindow = true,
            bool useShellExecute = false,
            bool waitForExit = false,
            bool redirectStandardOutput = false,
            bool redirectStandardError = false,
            TimeSpan timeout = default)
            : base(timeout)
        {
            FileName = fileName.ThrowIfNullOrEmpty();
            Arguments = arguments;
            CreateNoWindow = createNoWindow;
            UseShellExecute = useShellExecute;
            WaitForExit = waitForExit;
            RedirectStandardError = redirectStandardError;
            RedirectStandardOutput = redirectStandardOutput;
        }

        public override bool Equals(object? obj) => Equals(obj as StartProcess);

        public bool Equals([AllowNull] StartProcess other)
        {
            // Arguments go through IsEqualTo; the flags, Id and Timeout are not compared.
            return other is not null && this.FileName == other.FileName &&
                this.Arguments.IsEqualTo(other.Arguments);
        }

        public string FileName { get; }

        public override int GetHashCode() => System.HashCode.Combine(this.FileName, this.Arguments);

        /// <summary>
        /// With null Arguments the result ends in a trailing space.
        /// </summary>
        public override string ToString() => this.FileName + " " + this.Arguments;

        public bool CreateNoWindow { get; }

        public string? Arguments { get; }

        public bool RedirectStandardError { get; }

        public bool RedirectStandardOutput { get; }

        public bool UseShellExecute { get; }

        public bool WaitForExit { get; }
    }
}
