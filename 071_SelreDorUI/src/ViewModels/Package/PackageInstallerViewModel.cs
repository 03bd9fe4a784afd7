/*
 * Describes one installable package version as read from its metadata and turns it into the list
 * entry the UI shows. Full entries come from the ten-argument Create, while Create(name) builds a
 * temporary placeholder that sorts last by Priority. ToSoftwarePackageViewModel merges an entry
 * into a list the caller owns, matching by name. IsPackageInstalled matches entries against a
 * PackageInstaller, and SetPackageInstallerReference attaches that installer afterwards.
 */
using static SelreDor.UI.Akka.DTOs;

namespace SelreDor.UI.ViewModels.Package;
public sealed record PackageInstallerViewModel : IComparable<PackageInstallerViewModel>
{
    public PackageInstallerViewModel(string PackageName, string Version, string MetadataFilePath,
                                     string Directory, string FullPath, string ComponentName,
                                     TimeSpan Timeout, string License, string RemoteUrl, int Priority, bool Temporary = false)
    {
        this.PackageName = PackageName;
        this.Version = Version;
        this.MetadataFilePath = MetadataFilePath;
        this.Directory = Directory;
        this.FullPath = FullPath;
        this.ComponentName = ComponentName;
        this.Timeout = Timeout;
        this.License = License;
        this.RemoteUrl = RemoteUrl;
        this.Priority = Priority;
        this.Temporary = Temporary;
    }

    public string PackageName { get; init; }

    public string Version { get; init; }

    public string MetadataFilePath { get; init; }

    public string Directory { get; init; }

    public string FullPath { get; init; }

    public string ComponentName { get; init; }

    public TimeSpan Timeout { get; init; }

    public string License { get; init; }

    public string RemoteUrl { get; init; }

    public int Priority { get; init; }

    public bool Temporary { get; init; }

    /// <summary>
    /// Only settable through SetPackageInstallerReference. Record value equality and GetHashCode
    /// include every property, so attaching an installer changes how this instance compares and
    /// hashes, and a with-copy carries the reference along.
    /// </summary>
    public PackageInstaller? PackageInstallerReference { get; private set; }

    public static PackageInstallerViewModel Create(string packageName, string version, string metadataFilePath,
                                                   string directory, string fullPath, string componentName,
                                                   TimeSpan timeout, string license, string remoteUrl, int priority) =>
        new(packageName,
            version,
            metadataFilePath,
            directory,
            fullPath,
            componentName,
            timeout,
            license,
            remoteUrl,
            priority,
            false);

    /// <summary>
    /// Placeholder for a package known only by name: every text field is empty, Timeout is zero and
    /// Temporary is true. Priority is Int32.MaxValue, so CompareTo puts it after any real entry;
    /// two placeholders tie.
    /// </summary>
    public static PackageInstallerViewModel Create(string packageName) =>
        new(packageName,
            String.Empty,
            String.Empty,
            String.Empty,
            String.Empty,
            String.Empty,
            TimeSpan.Zero,
            String.Empty,
            String.Empty,
            Int32.MaxValue,
            true);

    public SoftwarePackageViewModel ToSoftwarePackageViewModel(List<SoftwarePackageViewModel> softwarePackagesViewModel,
                                                               bool installationRunning,
                                                               InstallationProgressViewModel installationProgressViewModel,
                                                               string releaseNotesFileNamePrefix,
                                                               out bool isNew)
    {
        isNew = false;
        // The lookup ignores case, so "Tool" finds an existing entry named "tool". If the list
        // holds several matches, List.Find returns the first.
        SoftwarePackageViewModel? softwarePackageViewModel = softwarePackagesViewModel.Find(softwarePackageViewModel => softwarePackageViewModel.PackageName.Equals(this.PackageName, StringComparison.OrdinalIgnoreCase));
        if (softwarePackageViewModel is null)
        {
            // The new entry starts with an empty version and is not added to the list; the caller
            // must add it when isNew comes back true.
            softwarePackageViewModel = SoftwarePackageViewModel.Create(this.PackageName, string.Empty, false, releaseNotesFileNamePrefix)
                                                               .SetComponentName(this.ComponentName)
                                                               .SetTimeout(this.Timeout);
            isNew = true;
        }

        // Unlike the lookup above, this name test is ordinal and case-sensitive. With
        // installationRunning true and progress for "tool", only an entry named exactly "tool" is
        // marked as installing. The method returns whatever SetInstalling returns.
        return softwarePackageViewModel.SetInstalling(installationRunning && installationProgressViewModel.PackageName.Equals(this.PackageName));
    }

    /// <summary>
    /// Orders by Priority, so a placeholder from Create(name) comes last.
    /// </summary>
    public int CompareTo(PackageInstallerViewModel? other) => other is null ? 1 : Priority.CompareTo(other.Priority);

    /// <summary>
    /// Returns a matcher for List.Find, Exists and similar calls. Name, version and full path must
    /// all be equal under ordinal, case-sensitive comparison.
    /// </summary>
    public static Predicate<PackageInstallerViewModel> IsPackageInstalled(PackageInstaller packageInstaller) =>
        PackageInstallerViewModel =>
        PackageInstallerViewModel.PackageName.Equals(packageInstaller.PackageName) &&
        PackageInstallerViewModel.Version.Equals(packageInstaller.Version) &&
        PackageInstallerViewModel.FullPath.Equals(packageInstaller.FullPath);

    /// <summary>
    /// Changes this instance in place, although the other properties are init-only, and returns it
    /// so the call can be chained straight after Create.
    /// </summary>
    public PackageInstallerViewModel SetPackageInstallerReference(PackageInstaller packageInstaller)
    {
        this.PackageInstallerReference = packageInstaller;
        return this;
    }

    /// <summary>
    /// Joins name and version with a colon: "tool" and "2.1" give "tool:2.1", and a placeholder
    /// from Create(name) gives "tool:".
    /// </summary>
    public string GetNameVersion() => String.Concat(this.PackageName, ':', this.Version);
}
