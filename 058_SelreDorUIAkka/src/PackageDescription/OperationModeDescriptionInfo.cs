namespace SelreDor.UI.Akka.PackageDescription
{
    /// <summary>
    /// Represents the operation mode description xml keys.
    /// </summary>
    internal struct OperationModeDescriptionInfo
    {
        /// <summary>
        /// The Keys of OperationModeDescription.
        /// </summary>
        public struct Key
        {
            /// <summary>
            /// Name key.
            /// </summary>
            public const string Name = nameof(Name);

            /// <summary>
            /// DisplayName key.
            /// </summary>
            public const string DisplayName = nameof(DisplayName);

            /// <summary>
            /// Version key.
            /// </summary>
            public const string Version = nameof(Version);

            /// <summary>
            /// File name key.
            /// </summary>
            public const string FileName = nameof(FileName);

            /// <summary>
            /// File name hash key.
            /// </summary>
            public const string FileNameHash = nameof(FileNameHash);

            /// <summary>
            /// Signature key.
            /// </summary>
            public const string Signature = nameof(Signature);

            /// <summary>
            /// Timeout key.
            /// </summary>
            public const string Timeout = nameof(Timeout);

            /// <summary>
            /// Display timeout key.
            /// </summary>
            public const string DisplayTimeout = nameof(DisplayTimeout);

            /// <summary>
            /// EULA File key.
            /// </summary>
            public const string EULAFile = nameof(EULAFile);

            /// <summary>
            /// EULA File hash key.
            /// </summary>
            public const string EULAFileHash = nameof(EULAFileHash);

            /// <summary>
            /// Packages key.
            /// </summary>
            public const string PACKAGES = "Packages";
        }
    }
}
