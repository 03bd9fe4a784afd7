using System;

namespace SelreDor.UI.Akka.ValueObject
{
    /// <summary>
    /// Compared with OperationModeDescription, License takes the Eula place, the hash and signature
    /// fields are absent and Directory is added. Packages again compares by array reference.
    /// </summary>
    public record OperationModeDetails
    {
        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public string Name { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public string DisplayName { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public string Version { get; init; }
        
        /// <summary>
        /// Metadata file name
        /// </summary>
        public string MetadataFileName { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public TimeSpan Timeout { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public TimeSpan DisplayTimeout { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public string License { get; init; }

        /// <summary>
        /// Retrieved from metadata stored henceforth on local machine
        /// </summary>
        public string[] Packages { get; init; }

        /// <summary>
        /// Retrieved from hard stored location
        /// </summary>
        public string Directory { get; init; }

        /// <summary>
        /// MetadataFileName sits where FileName does in OperationModeDescription, and Directory
        /// comes last. Same-typed neighbours can be swapped without a compile error.
        /// </summary>
        public OperationModeDetails(string Name, string DisplayName, string Version, string MetadataFileName, TimeSpan Timeout, TimeSpan DisplayTimeout, string License, string[] Packages, string Directory)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.Version = Version;
            this.MetadataFileName = MetadataFileName;
            this.Timeout = Timeout;
            this.DisplayTimeout = DisplayTimeout;
            this.License = License;
            // The array is not copied, so the caller's later edits are visible here.
            this.Packages = Packages;
            this.Directory = Directory;
        }

        /// <summary>
        /// Out order matches the constructor; keep both in step.
        /// </summary>
        public void Deconstruct(out string Name, out string DisplayName, out string Version, out string MetadataFileName, out TimeSpan Timeout, out TimeSpan DisplayTimeout, out string License, out string[] Packages, out string Directory)
        {
            Name = this.Name;
            DisplayName = this.DisplayName;
            Version = this.Version;
            MetadataFileName = this.MetadataFileName;
            Timeout = this.Timeout;
            DisplayTimeout = this.DisplayTimeout;
            License = this.License;
            Packages = this.Packages;
            Directory = this.Directory;
        }
    }
}
