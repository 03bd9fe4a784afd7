/*
 * Holds the value records for software packages and operation modes: operation-mode descriptions
 * with their files, hashes, timeouts and package names, version-range dependencies keyed by
 * string, download progress figures, package summaries and display entries. The convenience
 * overloads (the Create methods and the extra constructors) fill an omitted dependency map with a
 * new empty dictionary and omitted component details with an empty SoftwareComponent.
 * Dependency.Validate is the one check on version ranges.
 */
using System;
using System.Collections.Generic;

using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

namespace SelreDor.UI.Akka;

public sealed class ValueObjects
{
    /// <summary>
    /// Record equality compares Packages and Dependencies by reference, so two descriptions with
    /// equal but separate sets or dictionaries are not equal.
    /// </summary>
    public sealed record OperationModeDescription(
        string Name,
        string DisplayName,
        string Version,
        string FileName,
        TimeSpan Timeout,
        TimeSpan DisplayTimeout,
        string Eula,
        string EulaHash,
        string Signature,
        string FileNameHash,
        HashSet<string> Packages,
        Dictionary<string, Dependency> Dependencies)
    {
        public static OperationModeDescription Create(string name, string displayName, string version, string fileName, TimeSpan timeout, TimeSpan displayTimeout, string eula, string eulaHash, string signature, string fileNameHash, HashSet<string> packages)
        {
            // The collection expression gives a fresh empty dictionary, so Dependencies is not
            // null when this overload is used.
            return new OperationModeDescription(name, displayName, version, fileName, timeout, displayTimeout, eula, eulaHash, signature, fileNameHash, packages, []);
        }

        public static OperationModeDescription Create(string name, string displayName, string version, string fileName, TimeSpan timeout, TimeSpan displayTimeout, string eula, string eulaHash, string signature, string fileNameHash, HashSet<string> packages, Dictionary<string, Dependency> dependencies)
        {
            return new OperationModeDescription(name, displayName, version, fileName, timeout, displayTimeout, eula, eulaHash, signature, fileNameHash, packages, dependencies);
        }

        /// <exception cref="ArgumentNullException"></exception>
        public IEnumerable<string> VerifyPackages()
        {
            // An empty set throws even though it is not null. A null Packages fails earlier with
            // NullReferenceException on Count. On success the same set instance is returned, not a
            // copy.
            if (0.Equals(Packages.Count))
                throw new ArgumentNullException(nameof(Packages));
            else
                return Packages;
        }
    }

    public record LegacyDependency
    {
        /// <summary>
        /// There is no initializer, so this stays null until it is assigned.
        /// </summary>
        public Dictionary<string, Dependency> Dependencies { get; set; }
    }

    public record Dependency
    {
        public Version? MinimumVersion { get; set; }
        public Version? MaximumVersion { get; set; }
        /// <summary>
        /// Both bounds are inclusive, and a null bound leaves that side open. With a minimum of 1.2
        /// and a maximum of 2.0, version 1.2 and 2.0 pass and 2.0.1 fails. System.Version treats a
        /// missing component as -1, so 2.0.0 is greater than 2.0 and also fails.
        /// </summary>
        public bool Validate(Version version)
        {
            if (!(MinimumVersion is null))
                if (version < MinimumVersion)
                    return false;
            if (!(MaximumVersion is null))
                if (version > MaximumVersion)
                    return false;

            return true;
        }
    }

    /// <summary>
    /// These are plain counters with no checks on them; any relation between the sub-component and
    /// global figures is set by whoever creates them.
    /// </summary>
    public sealed record DownloadDetails(
        int SubComponentSize, 
        int SubComponentProgress, 
        int GlobalProgress
    );

    public sealed record PackageDescriptionSummary(
        PackageItem PackageItem,
        SoftwareComponent SoftwareComponent,
        string[] SoftwareModuleTypes,
        Dictionary<string, Dependency> Dependencies)
    {
        public PackageDescriptionSummary(
            string packageName,
            string packageVersion,
            string[] softwareModuleTypes)
            : this(new PackageItem(packageName, packageVersion), new(), softwareModuleTypes, [])
        {
        }

        public PackageDescriptionSummary(
            string packageName,
            string packageVersion,
            string[] softwareModuleTypes,
            Dictionary<string, Dependency> dependencies)
            : this(new PackageItem(packageName, packageVersion), new(), softwareModuleTypes, dependencies)
        {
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
            : this(new PackageItem(packageName, packageVersion), new(componentName, metadataFilename, timeout, eulaFile, eulaFileHash, hash), softwareModuleTypes, [])
        {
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
            string hash,
            Dictionary<string, Dependency> dependencies)
            : this(new PackageItem(packageName, packageVersion), new(componentName, metadataFilename, timeout, eulaFile, eulaFileHash, hash), softwareModuleTypes, dependencies)
        {
        }
    }

    public sealed record SoftwareComponent
    {
        public SoftwareComponent(
            string name,
            string metadataFilename,
            TimeSpan timeout,
            string eulaFile,
            string eulaFileHash,
            string hash)
        {
            Name = name;
            MetadataFilename = metadataFilename;
            Timeout = timeout;
            EULAFile = eulaFile;
            EULAFileHash = eulaFileHash;
            Hash = hash;
        }

        /// <summary>
        /// All strings are empty rather than null and Timeout is TimeSpan.Zero. Summaries built
        /// without component details compare equal on this part.
        /// </summary>
        public SoftwareComponent()
            : this(string.Empty, string.Empty, TimeSpan.Zero, string.Empty, string.Empty, string.Empty)
        {
        }

        public string Name { get; }
        public string MetadataFilename { get; }
        public TimeSpan Timeout { get; }
        public string EULAFile { get; }
        public string EULAFileHash { get; }
        public string Hash { get; }
    }

    /// <summary>
    /// Each entry has a name and a component plus its sub-components, which share the same name and
    /// component shape.
    /// </summary>
    public sealed record PackageDisplayInfoRepresentation(string Name, string Component,
        IEnumerable<PackageDisplayInfoSubComponent> SubComponents);

    public sealed record PackageDisplayInfoSubComponent(string Name, string Component);
}
