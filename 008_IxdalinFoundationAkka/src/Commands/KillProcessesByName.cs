/*
 * Serializable command to kill processes by process name, optionally on a given machine; equality
 * and hashing use only the name and the machine.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class KillProcessesByName
        : ProcessCommand
        , IEquatable<KillProcessesByName>
    {
        public KillProcessesByName(string processName,
            TimeSpan timeout, string? machineName = null)
            : base(timeout)
        {
            MachineName = machineName;
            // Throws on a null or empty process name before the object exists.
            ProcessName = processName.ThrowIfNullOrEmpty();
        }

        public override bool Equals(object? obj) => Equals(obj as KillProcessesByName);

        public bool Equals([AllowNull] KillProcessesByName other)
        {
            // The base Id and Timeout play no part in equality.
            return other is not null && this.ProcessName == other.ProcessName &&
                this.MachineName.EqualsNullable(other.MachineName);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(ProcessName, MachineName);
        }

        public string? MachineName { get; }

        public string ProcessName { get; }
    }
}
