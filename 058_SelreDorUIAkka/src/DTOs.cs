namespace SelreDor.UI.Akka;

using System;
using System.Collections.Generic;
using System.Linq;
using static ValueObjects;
using static Features.Installation.Actors.InstallerActor;
using static Features.Notification.Actors.NotifyActor;

/// <summary>
/// All here data types are allowed to cross actors boundaries.
/// </summary>
public class DTOs
{
    /// <summary>
    /// Record equality compares Packages and Dependencies by reference, so two items with equal
    /// contents in separate collections are not equal.
    /// </summary>
    public record OperationModeItem(
        string Name,
        string DisplayName,
        string Version,
        TimeSpan Timeout,
        TimeSpan DisplayTimeout,
        string MetadataFileName,
        string FullPath,
        string RootDirectory,
        string Directory,
        string License,
        HashSet<string> Packages,
        Dictionary<string, Dependency> Dependencies,
        string RemoteUrl,
        int Priority)
    {
        public bool GetDependency(IEnumerable<string> dependencyName, out Dependency dependency)
        {
            bool ret = false;
            dependency = null;

            if (Dependencies is { })
            {
                // Names are matched case-sensitively here, unlike GetFilteredDependencies. When
                // several names match, the dictionary's enumeration order decides, not the order
                // of dependencyName.
                var item = Dependencies.FirstOrDefault(x => dependencyName.Contains(x.Key));
                // With no match, FirstOrDefault yields a default pair whose Value is null. An
                // entry stored with a null value is therefore also reported as not found.
                if (item.Value is { })
                {
                    dependency = item.Value;
                    ret = true;
                }
            }

            return ret;
        }

        public IReadOnlyDictionary<string, Dependency> GetFilteredDependencies(IEnumerable<string> removeDependencies)
        {
            // Dependencies must be non-null here, whereas GetDependency and HasDependencies
            // tolerate null. The result is a new dictionary with the default key comparer, and the
            // record's own dictionary is left unchanged.
            return Dependencies
                        .Where(x => !removeDependencies.Contains(x.Key, StringComparer.InvariantCultureIgnoreCase))
                        .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Both a null and an empty dictionary count as having no dependencies.
        /// </summary>
        public bool HasDependencies => Dependencies is { } && Dependencies.Count > 0;

        /// <summary>
        /// Validate that the current operative system meets the minimum requisites.
        /// </summary>
        /// <param name="operativeSystem">The dependency name assigned to the operative system.</param>
        /// <param name="operativeSystemVersion">The version of the operative system.</param>
        public bool ValidateOperativeSystem(IEnumerable<string> operativeSystem, string operativeSystemVersion)
        {
            // The checks short-circuit. A missing dependency returns false without parsing, and an
            // unparsable version string returns false without calling Validate.
            return this.GetDependency(operativeSystem, out var dependency) &&
                System.Version.TryParse(operativeSystemVersion, out System.Version osVersion) &&
                dependency.Validate(osVersion) == false;
        }

        public string GetOpModeFolderName()
        {
            // For example, DisplayName "Demo" and Version "1.2" give "Demo_1.2_OpMode".
            return $"{DisplayName}_{Version}_OpMode";
        }

        public InstallOperationModeCommand ToInstallOperationModeCommand() =>
            InstallOperationModeCommand.Create(this);

        public OperationModeItemAvailableEvent ToOperationModeItemAvailableEvent() =>
            OperationModeItemAvailableEvent.Create(this);

        public OperationModeItemUnavailableEvent ToOperationModeItemUnavailabeEvent() =>
            OperationModeItemUnavailableEvent.Create(this);

        public static OperationModeItem Create(
            string name,
            string displayName,
            string version,
            TimeSpan timeout,
            TimeSpan displayTimeout,
            string metadataFileName,
            string fullPath,
            string rootDirectory,
            string directory,
            string license,
            HashSet<string> packages,
            Dictionary<string, Dependency> dependencies,
            string remoteUrl,
            int priority)
            => new (
                name,
                displayName,
                version,
                timeout,
                displayTimeout,
                metadataFileName,
                fullPath,
                rootDirectory,
                directory,
                license,
                packages,
                dependencies,
                remoteUrl,
                priority
                );
    };

    /// <summary>
    /// Represents a software package installation data transfer object.
    /// </summary>
    /// <param name="PackageName">The name of the package.</param>
    /// <param name="ComponentName">The name of the component this package belongs to.</param>
    /// <param name="Version">The version of the package.</param>
    /// <param name="MetadataFilePath">The path to the metadata file containing package information.</param>
    /// <param name="Timeout">The maximum time allowed for package installation.</param>
    /// <param name="FullPath">The complete path to the package file.</param>
    /// <param name="Directory">The directory where the package is located.</param>
    /// <param name="License">The license information for the package.</param>
    /// <param name="Dependencies">Optional dictionary of dependencies required by this package.</param>
    /// <param name="RemoteUrl">The remote URL where the package can be downloaded from.</param>
    /// <param name="Priority">The installation priority of the package.</param>
    public sealed record PackageInstaller(
        string PackageName,
        string ComponentName,
        string Version,
        string MetadataFilePath,
        TimeSpan Timeout,
        string FullPath,
        string Directory,
        string License,
        Dictionary<string, Dependency> Dependencies,
        string RemoteUrl,
        int Priority)
    {
        public bool GetDependency(IEnumerable<string> dependencyName, out Dependency dependency)
        {
            bool ret = false;
            dependency = null;

            if (Dependencies is { })
            {
                // Names are matched case-sensitively here, unlike GetFilteredDependencies. When
                // several names match, the dictionary's enumeration order decides, not the order
                // of dependencyName.
                var item = Dependencies.FirstOrDefault(x => dependencyName.Contains(x.Key));
                // With no match, FirstOrDefault yields a default pair whose Value is null. An
                // entry stored with a null value is therefore also reported as not found.
                if (item.Value is { })
                {
                    dependency = item.Value;
                    ret = true;
                }
            }

            return ret;
        }

        public IReadOnlyDictionary<string, Dependency> GetFilteredDependencies(IEnumerable<string> removeDependencies)
        {
            // Dependencies must be non-null here. Keys are removed ignoring case, and the result
            // is a new dictionary with the default key comparer.
            return Dependencies
                        .Where(dependency => !removeDependencies.Contains(dependency.Key, StringComparer.InvariantCultureIgnoreCase))
                        .ToDictionary(x => x.Key, x => x.Value);
        }

        public bool HasDependencies => Dependencies is { } && Dependencies.Count > 0;

        /// <summary>
        /// Validate that the current operative system meets the minimum requisites.
        /// </summary>
        /// <param name="operativeSystem">The dependency name assigned to the operative system.</param>
        /// <param name="operativeSystemVersion">The version of the operative system.</param>
        public bool ValidateOperativeSystem(IEnumerable<string> operativeSystem, string operativeSystemVersion)
        {
            // The checks short-circuit. A missing dependency or an unparsable version string
            // returns false before Validate is called.
            return this.GetDependency(operativeSystem, out var dependency) &&
                System.Version.TryParse(operativeSystemVersion, out System.Version osVersion) &&
                dependency.Validate(osVersion) == false;
        }

        public static PackageInstaller Create(
            string packageName,
            string componentName,
            string version,
            string metadataFilePath,
            TimeSpan timeout,
            string fullPath,
            string directory,
            string license,
            Dictionary<string, Dependency> dependencies,
            string remoteUrl,
            int priority)
                => new PackageInstaller(
                    packageName,
                    componentName,
                    version,
                    metadataFilePath,
                    timeout,
                    fullPath,
                    directory,
                    license,
                    dependencies,
                    remoteUrl,
                    priority);

        public PackageInstallerAvailableEvent ToPackageInstallerAvailableEvent() =>
            PackageInstallerAvailableEvent.Create(this);

        public PackageInstallerUnavailableEvent ToPackageInstallerUnavailableEvent() =>
            PackageInstallerUnavailableEvent.Create(this);

        public string GetNameVersion()
        {
            // For example, PackageName "pkg" and Version "1.0" give "pkg:1.0".
            return $"{this.PackageName}:{this.Version}";
        }
    }
}
