/*
 * Event reporting that a kill by process name ran, storing the name as FileName alongside the base
 * Kill action, exit code and output.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Events
{
    public class KillProcessByNameExecuted : ProcessExecuted, IEquatable<KillProcessByNameExecuted>
    {
        public KillProcessByNameExecuted(string fileName, int exitCode = 0,
            string? standardOut = null, string? standardError = null)
            : base(ProcessAction.Kill, exitCode, standardOut, standardError)
        {
            // A null or empty name throws here.
            FileName = fileName.ThrowIfNullOrEmpty();
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as KillProcessByNameExecuted);
        }

        public bool Equals([AllowNull] KillProcessByNameExecuted other)
        {
            // Only FileName is compared, so differing exit codes or output still compare equal.
            return other is not null && FileName == other.FileName;
        }

        public string FileName { get; }

        public override int GetHashCode()
        {
            // Hashes the same single field that equality uses.
            return HashCode.FromObjects(FileName);
        }

        public override string ToString()
        {
            return "FileName:" + FileName;
        }
    }
}
