namespace SelreDor.UI.Akka.PackageDescription
{
    /// <summary>
    /// Represents the package display info xml keys.
    /// </summary>
    internal struct PackageDisplayInfoKeys
    {
        /// <summary>
        /// The name key
        /// </summary>
        public const string Name = "PackageName";

        /// <summary>
        /// The component key
        /// </summary>
        public const string Component = "ComponentName";

        /// <summary>
        /// The sub-components key
        /// </summary>
        public const string SubComponents = "SubComponents";

        /// <summary>
        /// The signature key
        /// </summary>
        public const string Signature = "Signature";
    }
}
