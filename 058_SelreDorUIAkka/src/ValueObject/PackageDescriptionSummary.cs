/*
 * Immutable record that pairs a package item and a software component with the package's module
 * types. Two convenience constructors build the package and the component from raw strings. Both
 * of them delegate to the first constructor, so every instance passes through its null handling.
 */
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.ValueObject
{
    public record PackageDescriptionSummary : IPackageDescriptionSummary
    {
        public PackageDescriptionSummary(
            IPackageItem package,
            ISoftwareComponent component,
            string[] softwareModuleTypes)
        {
            Package = package;
            Component = component;
            // Package and component are stored as given, so they may be null, but
            // SoftwareModuleTypes never is.
            SoftwareModuleTypes = softwareModuleTypes ?? new string[] { };
        }

        public PackageDescriptionSummary(
            string packageName,
            string packageVersion,
            string[] softwareModuleTypes,
            string componentName,
            string metadataFilename,
            TimeSpan timeout,
            string eulaFile,
            string eulaFileHash,
            string hash)
            : this(new PackageItem(packageName, packageVersion),
                new SoftwareComponent(componentName, metadataFilename, timeout, eulaFile, eulaFileHash, hash),
                softwareModuleTypes)
        {
        }

        /// <summary>
        /// Used when no component is known; the component then has empty strings and a zero
        /// timeout.
        /// </summary>
        public PackageDescriptionSummary(
            string packageName,
            string packageVersion,
            string[] softwareModuleTypes)
            : this(new PackageItem(packageName, packageVersion), new SoftwareComponent(), softwareModuleTypes)
        {
        }

        public IPackageItem Package { get; }
        public ISoftwareComponent Component { get; }
        public string[] SoftwareModuleTypes { get; }
    }
}
