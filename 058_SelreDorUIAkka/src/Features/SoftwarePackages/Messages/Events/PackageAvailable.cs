/*
 * Event describing a package found to be available: its description summary, full path and
 * license. The flat constructor builds the summary with empty EULA file and hash fields.
 * AddLegacyDependencies then merges version bounds from a legacy lookup keyed by component name
 * and package version, and it edits the summary's dependency objects in place.
 */
using System;
using System.Collections.Generic;
using SelreDor.UI.Akka.Features.SoftwarePackages.ValueObjects;
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Events
{
    internal sealed record PackageAvailable(
        PackageDescriptionSummary PackageSummary,
        string FullPath,
        string License
    )
    {
        /// <summary>
        /// A null dependency map is replaced with an empty dictionary, so the summary starts with a
        /// map rather than null.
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
            string hash,
            IDictionary<string, Dependency> dependencies
        ) : this(
            new PackageDescriptionSummary(
                packageName,
                packageVersion,
                softwareModuleTypes,
                componentName,
                metadataFilename,
                timeout,
                string.Empty,
                string.Empty,
                hash,
                dependencies ?? new Dictionary<string, Dependency>()
            ),
            fullPath,
            license
        )
        {
        }

        private string GetNameVersion()
        {
            // Lookup key for the legacy map, for example component name A with package version 1.0
            // gives "A:1.0".
            return this.PackageSummary.Component.Name + ":" + this.PackageSummary.Package.Version;
        }

        public void AddLegacyDependencies(IDictionary<string, LegacyDependency> legacyDependencies)
        {
            LegacyDependency legacyDependency = null;
            // A non-empty map without this package's key ends the merge. A null or empty map
            // carries on with legacyDependency still null, so nothing is changed.
            if (legacyDependencies != null && legacyDependencies.Count != 0 && !legacyDependencies.TryGetValue(this.GetNameVersion(), out legacyDependency))
                return;
            var packageSummary1 = this.PackageSummary;
            if (packageSummary1 != null && packageSummary1.Dependencies != null && packageSummary1.Dependencies.Count > 0)
            {
                foreach (KeyValuePair<string, Dependency> keyValuePair in this.PackageSummary.Dependencies)
                {
                    Dependency dependency;
                    // Only keys the summary already has take the legacy minimum and maximum
                    // versions.
                    if (legacyDependency != null && legacyDependency.Dependencies.TryGetValue(keyValuePair.Key, out dependency))
                    {
                        keyValuePair.Value.MinimumVersion = dependency.MinimumVersion;
                        keyValuePair.Value.MaximumVersion = dependency.MaximumVersion;
                        // Removing the matched key from the caller's legacy map leaves only
                        // entries the summary lacked, and these are appended below.
                        legacyDependency.Dependencies.Remove(keyValuePair.Key);
                    }
                }
            }
            if (legacyDependency == null)
                return;
            // Leftover legacy entries are added as new dependencies; when the summary had none,
            // every legacy entry is added.
            foreach (KeyValuePair<string, Dependency> dependency in legacyDependency.Dependencies)
                this.PackageSummary.Dependencies.Add(dependency.Key, dependency.Value);
        }
    }
}
