/*
 * Holds the installation state of one software package and the versions that could be installed
 * for it. AddOrReplaceAvailableVersion keeps one entry per version text, preferring the lower
 * Priority value. It keeps the list in version order and points the install selection at the last
 * entry. UpdateAvailableVersion drops anything not newer than the installed version, while
 * RemoveVersion and RemoveAllVersions shrink the list. The shown icon and style come from the
 * error, updated and installing flags. Create sets the release notes prefix that every added
 * version receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreDor.UI.Components;
using SelreDor.UI.Resources;

namespace SelreDor.UI.ViewModels.Package
{
    public sealed record SoftwarePackageViewModel
    {
        #region Attribute
        public string PackageName { get; private set; }
        public string CurrentVersion { get; private set; }
        public bool IsUpdated { get; private set; }
        public string ComponentName { get; set; }
        public bool HasAvailableVersions => AvailableVersions.Any();
        public bool ContainsError { get; set; }

        /// <summary>
        /// Exposes the backing list through a read-only wrapper, so callers cannot change it
        /// directly.
        /// </summary>
        public IEnumerable<SoftwarePackageVersionViewModel> AvailableVersions => availableVersions.AsReadOnly();
        /// <summary>
        /// Replaced by a new list on each add, but cleared or trimmed in place by the other
        /// methods.
        /// </summary>
        private List<SoftwarePackageVersionViewModel> availableVersions = [];

        public bool Installing { get; set; }
        public string VersionSelectedToInstall { get; private set; }
        public TimeSpan Timeout { get; set; }
        public string IconImage => GetIconImage();
        public string ReleaseNotesFileNamePrefix { get; private set; }
        #endregion

        #region Method
        /// <summary>
        /// An entry with the same version text is replaced only when the new Priority value is
        /// strictly smaller. For example, 2.1 at priority 5 is replaced by 2.1 at priority 3 but
        /// kept against priority 5 or 7. Either way the list is reordered and the selection is
        /// reset.
        /// </summary>
        internal SoftwarePackageViewModel AddOrReplaceAvailableVersion(string availableVersion, string metadataFilePath, string fullPath, string license, TimeSpan timeout, string directory, int priority, string remoteUrl)
        {
            var newAvailableVersion = SoftwarePackageVersionViewModel.Create(availableVersion, metadataFilePath, fullPath, license, timeout, directory, priority, remoteUrl, ReleaseNotesFileNamePrefix);
            var currentAvailableVersion = ContainsVersion(availableVersion);

            if (currentAvailableVersion is not null)
            {
                if (currentAvailableVersion.Priority > priority)
                {
                    availableVersions.Remove(currentAvailableVersion);
                    availableVersions.Add(newAvailableVersion);
                }
            }
            else
            {
                availableVersions.Add(newAvailableVersion);
            }

            // Rebuilds the list in numeric version order (unparseable text first, by text), which
            // also detaches it from any copy that shared the old list.
            availableVersions = [.. availableVersions.OrderBy(x => Version.TryParse(x.AvailableVersion, out var parsed) ? parsed : null).ThenBy(x => x.AvailableVersion)];
            // The list holds at least one entry here, so Last() cannot throw; the selection
            // becomes the last entry in that order.
            VersionSelectedToInstall = availableVersions.Last().AvailableVersion;

            return this;
        }

        /// <summary>
        /// Unpacks the installer view model into the detailed overload.
        /// </summary>
        public SoftwarePackageViewModel AddOrReplaceAvailableVersion(PackageInstallerViewModel packageInstallerViewModel)
        {
            return AddOrReplaceAvailableVersion(packageInstallerViewModel.Version, packageInstallerViewModel.MetadataFilePath, packageInstallerViewModel.FullPath, packageInstallerViewModel.License, packageInstallerViewModel.Timeout, packageInstallerViewModel.Directory, packageInstallerViewModel.Priority, packageInstallerViewModel.RemoteUrl);
        }

        /// <summary>
        /// Matches on both version text and full path, and only the first match is removed. The
        /// selection moves to the last remaining entry, or to null when none remains.
        /// </summary>
        internal void RemoveVersion(string version, string fullPath)
        {
            var availableVersionToRemove = availableVersions.FirstOrDefault((availableVersion) => availableVersion.AvailableVersion.Equals(version) && availableVersion.FullPath.Equals(fullPath));

            if (availableVersionToRemove is not null)
            {
                availableVersions.Remove(availableVersionToRemove);
            }

            VersionSelectedToInstall = availableVersions.LastOrDefault()?.AvailableVersion;
        }

        /// <summary>
        /// Entries with equal version text collapse to the first one kept, in the same numeric
        /// version order as the list.
        /// </summary>
        public IEnumerable<SoftwarePackageVersionViewModel> GetAvailableVersions()
        {
            return AvailableVersions.GroupBy(version => version.AvailableVersion)
                .Select(group => group.First()).OrderBy(version => Version.TryParse(version.AvailableVersion, out var parsed) ? parsed : null).ThenBy(version => version.AvailableVersion);
        }

        /// <summary>
        /// Keeps only entries newer than CurrentVersion. With CurrentVersion 1.2 and entries 1.1,
        /// 1.2 and 1.3, only 1.3 remains and is selected. An emptied list leaves an empty-string
        /// selection rather than null.
        /// </summary>
        internal SoftwarePackageViewModel UpdateAvailableVersion()
        {
            availableVersions.RemoveAll(availableVersion => !IsHigherThanCurrentVersion(availableVersion.AvailableVersion));
            VersionSelectedToInstall = !0.Equals(availableVersions.Count) ? availableVersions.LastOrDefault().AvailableVersion : string.Empty;

            return this;
        }

        /// <summary>
        /// Returns the first entry with exactly this version text, or null, rather than a bool.
        /// </summary>
        internal SoftwarePackageVersionViewModel ContainsVersion(string version)
        {
            return availableVersions.FirstOrDefault(availableVersion => availableVersion.AvailableVersion.Equals(version));
        }

        internal SoftwarePackageVersionViewModel ContainsVersion(string version, string fullPath)
        {
            return availableVersions.FirstOrDefault(availableVersion => availableVersion.AvailableVersion.Equals(version) && availableVersion.FullPath.Equals(fullPath));
        }

        /// <summary>
        /// A null or empty CurrentVersion makes every version count as newer. Otherwise both
        /// strings must parse as System.Version, or Version.Parse throws.
        /// </summary>
        internal bool IsHigherThanCurrentVersion(string version)
        {
            return string.IsNullOrEmpty(CurrentVersion) || Version.Parse(version) > Version.Parse(CurrentVersion);
        }

        /// <summary>
        /// Returns null when no entry has the selected text, including after RemoveAllVersions.
        /// </summary>
        internal SoftwarePackageVersionViewModel GetVersionSelectedToInstall()
        {
            return availableVersions.FirstOrDefault(e => e.AvailableVersion == VersionSelectedToInstall);
        }

        /// <summary>
        /// VersionSelectedToInstall is left unchanged.
        /// </summary>
        internal void RemoveAllVersions()
        {
            availableVersions.Clear();
        }

        /// <summary>
        /// Error comes first, then updated, then installing, then the download icon. The installing
        /// state shows no icon.
        /// </summary>
        private string GetIconImage()
        {
            if (ContainsError)
            {
                return Icon.ABORT;
            }

            if (IsUpdated)
            {
                return Icon.SUCCESS;
            }

            if (Installing)
            {
                return string.Empty;
            }

            return Icon.DOWNLOAD;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Used by with expressions. The copy shares the same version list, so in-place removals on
        /// either instance show in both until one of them adds a version.
        /// </summary>
        private SoftwarePackageViewModel(SoftwarePackageViewModel original)
        {
            PackageName = original.PackageName;
            CurrentVersion = original.CurrentVersion;
            IsUpdated = original.IsUpdated;
            availableVersions = original.availableVersions;
            ComponentName = original.ComponentName;
            ContainsError = original.ContainsError;
            Installing = original.Installing;
            VersionSelectedToInstall = original.VersionSelectedToInstall;
            Timeout = original.Timeout;
            ReleaseNotesFileNamePrefix = original.ReleaseNotesFileNamePrefix;
        }

        public SoftwarePackageViewModel() { }
        #endregion

        #region Builder
        public SoftwarePackageViewModel SetPackageName(string packageName)
        {
            PackageName = packageName;
            return this;
        }

        /// <summary>
        /// Sets the same CurrentVersion as SetCurrentVersion.
        /// </summary>
        public SoftwarePackageViewModel SetSoftwareVersion(string softwareVersion)
        {
            CurrentVersion = softwareVersion;
            return this;
        }

        public SoftwarePackageViewModel SetInstalling(bool installing)
        {
            Installing = installing;
            return this;
        }

        public SoftwarePackageViewModel SetContainsError(bool containsError)
        {
            ContainsError = containsError;
            return this;
        }

        public SoftwarePackageViewModel SetIsUpdated(bool isUpdated)
        {
            IsUpdated = isUpdated;
            return this;
        }

        public SoftwarePackageViewModel SetTimeout(TimeSpan timeout)
        {
            Timeout = timeout;
            return this;
        }

        public SoftwarePackageViewModel SetComponentName(string componentName)
        {
            ComponentName = componentName;
            return this;
        }

        public SoftwarePackageViewModel SetVersionSelectedToInstall(string versionSelectedToInstall)
        {
            VersionSelectedToInstall = versionSelectedToInstall;
            return this;
        }

        public SoftwarePackageViewModel SetCurrentVersion(string currentVersion)
        {
            CurrentVersion = currentVersion;
            return this;
        }

        /// <summary>
        /// True only when the progress is non-null, finished with an error and carries exactly this
        /// package name. Any other input clears the flag.
        /// </summary>
        public SoftwarePackageViewModel VerifyContainsError(InstallationProgressViewModel installationProgressViewModel)
        {
            ContainsError = installationProgressViewModel?.FinishedWithError == true && installationProgressViewModel.PackageName.Equals(PackageName);

            return this;
        }

        private SoftwarePackageViewModel SetReleaseNotesFileNamePrefix(string releaseNotesFileNamePrefix)
        {
            ReleaseNotesFileNamePrefix = releaseNotesFileNamePrefix;
            return this;
        }

        /// <summary>
        /// The prefix set here is passed to every version added later.
        /// </summary>
        public static SoftwarePackageViewModel Create(string packageName, string softwareVersion, bool isUpdated, string releaseNotesFileNamePrefix)
        {
            return new SoftwarePackageViewModel()
                .SetPackageName(packageName)
                .SetSoftwareVersion(softwareVersion)
                .SetIsUpdated(isUpdated)
                .SetReleaseNotesFileNamePrefix(releaseNotesFileNamePrefix);
        }
        #endregion

        #region Helper
        /// <summary>
        /// Follows the icon's precedence without the installing state: error, then success, else
        /// warning.
        /// </summary>
        public Style StatusStyle => ContainsError ? Style.ERROR : IsUpdated ? Style.SUCCESS : Style.WARNING;
        #endregion
    }
}
