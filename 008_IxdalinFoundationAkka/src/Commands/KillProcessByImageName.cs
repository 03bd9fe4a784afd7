/*
 * Serializable command to kill processes by image name, optionally on a named machine; equality
 * and hashing use only the image and the machine.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class KillProcessByImageName : ProcessCommand, IEquatable<KillProcessByImageName>
    {
        public KillProcessByImageName(string imageName,
            TimeSpan timeout, string? machineName = null)
            : base(timeout)
        {
            MachineName = machineName;
            // Rejects a null or empty image name at construction, so ImageName is never empty.
            ImageName = imageName.ThrowIfNullOrEmpty();
        }

        public string? Arguments { get; }

        public override bool Equals(object? obj) => Equals(obj as KillProcessByImageName);

        public bool Equals([AllowNull] KillProcessByImageName other)
        {
            // Id and Timeout are ignored; a null MachineName is compared through EqualsNullable.
            return other is not null && ImageName == other.ImageName && MachineName.EqualsNullable(other.MachineName);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(ImageName, MachineName);
        }

        public string? MachineName { get; }

        public string ImageName { get; }

        public override string ToString()
        {
            // A null MachineName prints as nothing after its label.
            return "ImageName: " + ImageName + " MachineName: " + MachineName;
        }
    }
}
