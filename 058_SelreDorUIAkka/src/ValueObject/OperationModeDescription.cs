using System;

namespace SelreDor.UI.Akka.ValueObject
{
    /// <summary>
    /// Equality on Packages compares the array reference, not its contents. Two descriptions built
    /// from identical metadata are unequal unless they share one array.
    /// </summary>
    public record OperationModeDescription
    {
        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string DisplayName { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string Version { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string FileName { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public TimeSpan Timeout { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public TimeSpan DisplayTimeout { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string Eula { get; init; }
        
        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string EulaHash { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string Signature { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string FileNameHash { get; init; }

        /// <summary>
        /// Retrieved from metadata file
        /// </summary>
        public string[] Packages { get; init; }

        /// <summary>
        /// Eleven positional arguments, seven of them strings and two TimeSpans, so swapped
        /// arguments of the same type still compile. Keep call sites in this exact order.
        /// </summary>
        public OperationModeDescription(string Name, string DisplayName, string Version, string FileName, TimeSpan Timeout, TimeSpan DisplayTimeout, string Eula, string EulaHash, string Signature, string FileNameHash, string[] Packages)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.Version = Version;
            this.FileName = FileName;
            this.Timeout = Timeout;
            this.DisplayTimeout = DisplayTimeout;
            this.Eula = Eula;
            this.EulaHash = EulaHash;
            this.Signature = Signature;
            this.FileNameHash = FileNameHash;
            // The array is stored as passed, so later changes to it by the caller show through
            // this record.
            this.Packages = Packages;
        }

        /// <summary>
        /// Out order matches the constructor; add any new field to both at the same position.
        /// </summary>
        public void Deconstruct(out string Name, out string DisplayName, out string Version, out string FileName, out TimeSpan Timeout, out TimeSpan DisplayTimeout, out string Eula, out string EulaHash, out string Signature, out string FileNameHash, out string[] Packages)
        {
            Name = this.Name;
            DisplayName = this.DisplayName;
            Version = this.Version;
            FileName = this.FileName;
            Timeout = this.Timeout;
            DisplayTimeout = this.DisplayTimeout;
            Eula = this.Eula;
            EulaHash = this.EulaHash;
            Signature = this.Signature;
            FileNameHash = this.FileNameHash;
            Packages = this.Packages;
        }
    }
}
