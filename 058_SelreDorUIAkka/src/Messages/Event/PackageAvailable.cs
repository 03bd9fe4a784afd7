/*
 * Event record announcing a package as available, with its description summary, full path and
 * license text. The second constructor builds a PackageDescriptionSummary from separate fields and
 * chains to the first.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    using System;
    using SelreDor.UI.Akka.ValueObject;
    using SelreDor.UI.Akka.ValueObject.Contract;

    public record PackageAvailable
    {
        /// <summary>
        /// Values are stored as given with no null checks, unlike the validation events.
        /// </summary>
        public PackageAvailable(IPackageDescriptionSummary packageSummary, string fullPath, string license)
        {
            this.PackageSummary = packageSummary;
            this.FullPath = fullPath;
            this.License = license;
        }

        /// <summary>
        /// Two of the nine summary arguments, the ones between timeout and hash, are fixed to
        /// string.Empty. The license goes only to License and not into the summary.
        /// </summary>
        public PackageAvailable(
            string packageName,
            string packageVersion,
            string[] softwareModuleTypes,
            string componentName,
            string metadataFilename,
            TimeSpan timeout,
            string fullPath,
            string license,
            string hash)
            : this(new PackageDescriptionSummary(
                      packageName,
                      packageVersion,
                      softwareModuleTypes,
                      componentName,
                      metadataFilename,
                      timeout,
                     string.Empty,
                     string.Empty,
                     hash),
                      fullPath,
                      license)
        {
        }

        public IPackageDescriptionSummary PackageSummary { get; }

        public string FullPath { get; }

        public string License { get; }

    }
}
