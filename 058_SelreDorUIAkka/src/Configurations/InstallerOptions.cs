namespace SelreDor.UI.Akka.Configurations
{
    /// <summary>
    /// Represents configuration options for the package installer.
    /// </summary>
    public sealed class InstallerOptions
    {
        /// <summary>
        /// Section name used for binding. The bound values are checked by ValidateDownloadOptions.
        /// </summary>
        public const string OPTIONS = "Installer";

        /// <summary>
        /// Gets or sets the path to the local repository.
        /// </summary>
        public string LocalRepositoryPath { get; set; }

        /// <summary>
        /// Gets or sets the default installation timeout.
        /// </summary>
        public TimeSpan DefaultTimeout { get; set; }
    }
}
