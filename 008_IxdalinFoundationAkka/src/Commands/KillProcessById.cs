/*
 * Serializable process command that names one process by numeric id; the timeout and generated Id
 * are kept by the ProcessCommand base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class KillProcessById
        : ProcessCommand
        , IEquatable<KillProcessById>
    {
        public KillProcessById(int processId, TimeSpan timeout)
            : base(timeout)
        {
            ProcessId = processId;
        }

        public override bool Equals(object? obj) => Equals(obj as KillProcessById);

        public bool Equals([AllowNull] KillProcessById other)
        {
            // Only ProcessId counts, so two commands with a different Id or Timeout are still
            // equal.
            return other is not null && this.ProcessId == other.ProcessId;
        }

        public override int GetHashCode() => ProcessId;

        public int ProcessId { get; }
    }
}
