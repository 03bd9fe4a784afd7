/*
 * Event reporting that a kill by image name ran, recording the Kill action, the image name, the
 * exit code and the output.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Events
{
    public class KillProcessByImageNameExecuted : ProcessExecuted, IEquatable<KillProcessByImageNameExecuted>
    {
        /// <summary>
        /// A null or empty name throws; the name is stored as ImagineName.
        /// </summary>
        public KillProcessByImageNameExecuted(string imagineName, int exitCode = 0,
             string? standardOut = null, string? standardError = null)
            : base(ProcessAction.Kill, exitCode, standardOut, standardError) => ImagineName = imagineName.ThrowIfNullOrEmpty();

        public override bool Equals(object? obj)
        {
            return Equals(obj as KillProcessByImageNameExecuted);
        }

        public bool Equals([AllowNull] KillProcessByImageNameExecuted other)
        {
            // Equality uses the name only; exit code and output are not compared.
            return other is not null && ImagineName == other.ImagineName;
        }

        public string ImagineName { get; }

        public override int GetHashCode()
        {
            return HashCode.FromObjects(ImagineName);
        }

        public override string ToString()
        {
            // No space follows the colon.
            return "ImagineName:" + ImagineName;
        }
    }
}
