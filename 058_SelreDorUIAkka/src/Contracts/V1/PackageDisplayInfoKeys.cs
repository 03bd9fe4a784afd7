namespace SelreDor.UI.Akka.Contracts.V1
{
    /// <summary>
    /// This structure will contain Information Keys for specific V1 Package-Manifest
    /// </summary>
    internal struct PackageDisplayInfoKeys
    {
        /// <summary>
        /// Same key texts as PackageDescriptionInfoAttributes. Change both sets together.
        /// </summary>
        public const string Name = "PackageName";
        public const string Component = "ComponentName";
        public const string SubComponents = "SubComponents";
        public const string Signature = "Signature";
    }
}
