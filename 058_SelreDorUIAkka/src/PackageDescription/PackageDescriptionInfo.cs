namespace SelreDor.UI.Akka.PackageDescription
{
    /// <summary>
    /// Represents the package description xml keys.
    /// </summary>
    internal struct PackageDescriptionInfo
    {
        /// <summary>
        /// The Keys of PackageDescription.
        /// </summary>
        public struct Key
        {
            /// <summary>
            /// Package name key.
            /// </summary>
            public const string Name = "PackageName";

            /// <summary>
            /// Package version key.
            /// </summary>
            public const string Version = "PackageVersion";

            /// <summary>
            /// Software module types key.
            /// </summary>
            public const string SoftwareModuleTypes = nameof(SoftwareModuleTypes);

            /// <summary>
            /// Software components key.
            /// </summary>
            public const string SoftwareComponents = nameof(SoftwareComponents);

            /// <summary>
            /// Component name key.
            /// </summary>
            public const string ComponentName = nameof(ComponentName);

            /// <summary>
            /// File name key.
            /// </summary>
            public const string FileName = nameof(FileName);

            /// <summary>
            /// Timeout key.
            /// </summary>
            public const string Timeout = nameof(Timeout);

            /// <summary>
            /// EULA File key.
            /// </summary>
            public const string EULAFile = nameof(EULAFile);

            /// <summary>
            /// EULA File hash key.
            /// </summary>
            public const string EULAFileHash = nameof(EULAFileHash);

            /// <summary>
            /// Hash key.
            /// </summary>
            public const string Hash = "Sha256";
        }
    }
}
