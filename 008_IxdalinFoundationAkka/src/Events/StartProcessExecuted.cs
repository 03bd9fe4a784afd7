/*
 * Serializable event reporting that a process start ran, keeping the file name and arguments
 * besides the base Start action, exit code and output.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Events
{
    [Serializable]
    public class StartProcessExecuted
        : ProcessExecuted
        , IEquatable<StartProcessExecuted>
    {
        public StartProcessExecuted(string fileName, string? arguments = null, 
            int exitCode = 0, string? standardOut = null, string? standardError = null)
            : base(ProcessAction.Start, exitCode, standardOut, standardError)
        {
            Arguments = arguments;
            // A null or empty file name throws; Arguments may be null.
            FileName = fileName.ThrowIfNullOrEmpty();
        }

        public string FileName { get; }

        public string? Arguments { get; }

        public override bool Equals(object? obj) => Equals(obj as StartProcessExecuted);

        public bool Equals([AllowNull] StartProcessExecuted other)
        {
            // Exit code and output are not compared; null arguments on both sides are equal.
            return other is not null && this.FileName == other.FileName && this.Arguments == other.Arguments;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(this.FileName, this.Arguments);
        }

        public override string ToString()
        {
            // Null Arguments leave a trailing space.
            return this.FileName + " " + this.Arguments;
        }
    }
}
