/*
 * Event reporting that a kill by process id ran; the base holds Kill as the action plus the exit
 * code and captured output.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Events
{
    public class KillProcessByIdExecuted : ProcessExecuted, IEquatable<KillProcessByIdExecuted>
    {
        public KillProcessByIdExecuted(int processId, int exitCode = 0, string? standardOut = null, string? standardError = null)
            : base(ProcessAction.Kill, exitCode, standardOut, standardError) => ProcessId = processId;

        public int ProcessId { get; }

        public override bool Equals(object? obj)
        {
            return Equals(obj as KillProcessByIdExecuted);
        }

        public bool Equals([AllowNull] KillProcessByIdExecuted other)
        {
            // Only ProcessId decides equality; exit code and output are ignored, matching the
            // id-only hash.
            return other is not null && ProcessId == other.ProcessId;
        }

        public override int GetHashCode()
        {
            return ProcessId.GetHashCode();
        }

        public override string ToString()
        {
            // Prints just the id, for example ProcessId: 42.
            return $"ProcessId: {ProcessId}";
        }
    }
}
