/*
 * Gathers every discovered version of one operation mode under one entry and keeps a selected
 * version among them. A static table, keyed by display name without regard to case, supplies the
 * description, icons and sort order for three known modes. Adding or removing a version recomputes
 * the selection. Within each version number the entry with the lowest Priority value wins, and the
 * highest number among those winners is selected. ToSelectedSoftwareViewModel copies the selected
 * version into the view model for the chosen software.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreDor.UI.Components;
using SelreDor.UI.Resources;
using SelreDor.UI.Shared;

namespace SelreDor.UI.ViewModels.OperationMode
{
    public sealed class OperationModeViewModel
    {
        #region Constants

        private const string ISCSI_STORAGE = "iSCSI Storage";
        private const string VRM = "VRM";
        private const string GARTEVO = "GARTEVO";
        #endregion
        #region Attributes

        /// <summary>
        /// Each value holds the description, the icons and the order, and the keys are display
        /// names, not the Name property.
        /// </summary>
        private static Dictionary<string, (string, string[], int)> _operationModeDisplayContent = new (StringComparer.OrdinalIgnoreCase)
        {
            {GARTEVO, (OperationModeListResource.GARTEVO_DESCRIPTION, [Icon.GARTEVO, Icon.VRM, Icon.ISCSI], 1)},
            {VRM, (OperationModeListResource.VRM_DESCRIPTION, [Icon.VRM, Icon.ISCSI], 2) },
            {ISCSI_STORAGE, (OperationModeListResource.ISCSI_DESCRIPTION, [Icon.ISCSI], 3)}
        };

        public string DisplayName { get; }
        public string Name { get; }
        public string Description { get; }
        public IList<string> Icons { get; }
        public IList<OperationModeVersionViewModel> AvailableVersions { get; set; }

        public OperationModeVersionViewModel SelectedVersion { get; set; }
        #endregion

        #region Method
        /// <summary>
        /// A known mode returns its table order, 1 to 3. Any other display name gets the largest
        /// order plus one, which is 4, so unknown modes sort after the known ones.
        /// </summary>
        public int Order
        {
            get
            {
                if (_operationModeDisplayContent.TryGetValue(DisplayName, out var result))
                {
                    return result.Item3;
                }
                else
                {
                    return _operationModeDisplayContent.Select(x => x.Value.Item3).Max() + 1;
                }
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Returns false when an entry with the same Version and FullPath already exists, and the
        /// selection is recomputed either way. Example: 1.0 at priority 2, 1.0 at priority 1 and
        /// 2.0 at priority 3 give the winners 1.0/1 and 2.0/3, so 2.0/3 is selected.
        /// </summary>
        public bool AddVersion(OperationModeVersionViewModel operationModeVersionViewModel)
        {
            bool versionAddedWithSuccess = true;

            var currentAvailableVersion = AvailableVersions
                .FirstOrDefault((availableVersion) => availableVersion.Version.Equals(operationModeVersionViewModel.Version) && availableVersion.FullPath.Equals(operationModeVersionViewModel.FullPath));

            if (currentAvailableVersion is null)
            {
                AvailableVersions.Add(operationModeVersionViewModel);
            }
            else
            {
                versionAddedWithSuccess = false;
            }

            SelectedVersion = AvailableVersions.GroupBy(availableVersion => availableVersion.Version)
                .Select(availableVersion => availableVersion.MinBy(availableVersionPriority => availableVersionPriority.Priority))
                .MaxBy(x => x.Version);

            return versionAddedWithSuccess;
        }

        public void RemoveVersion(Version version, string fullPath)
        {
            var availableVersionToRemove = AvailableVersions
                .FirstOrDefault((availableVersion) => availableVersion.Version.Equals(version) && availableVersion.FullPath.Equals(fullPath));

            if (availableVersionToRemove is not null)
            {
                AvailableVersions.Remove(availableVersionToRemove);

                // Reselects only when the removed entry had the selected version number. If the
                // list is now empty, SelectedVersion is left as it was.
                if (AvailableVersions.Any() && availableVersionToRemove.Version.Equals(SelectedVersion.Version))
                {
                    SelectedVersion = AvailableVersions.GroupBy(availableVersion => availableVersion.Version)
                        .Select(availableVersion => availableVersion.MinBy(availableVersionPriority => availableVersionPriority.Priority))
                        .MaxBy(x => x.Version);
                }
            }
        }

        /// <summary>
        /// Returns one entry per version number, the one with the lowest Priority, in ascending
        /// order, evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable<OperationModeVersionViewModel> GetAvailableVersions()
        {
            return AvailableVersions.GroupBy(availableVersion => availableVersion.Version)
               .Select(availableVersion => availableVersion.MinBy(availableVersionPriority => availableVersionPriority.Priority))
               .OrderBy(version => version.Version);
        }

        /// <summary>
        /// SelectedVersion must be set, since every argument is read from it.
        /// </summary>
        public SelectedSoftwareViewModel ToSelectedSoftwareViewModel()
        {
            return new SelectedSoftwareViewModel(Name, DisplayName, SelectedVersion.Version.ToString(), SelectedVersion.Timeout, SelectedVersion.DisplayTimeout, SelectedVersion.MetadataFileName, SelectedVersion.FullPath, SelectedVersion.License, SelectedVersion.Packages)
                .SetRootDirectory(SelectedVersion.RootDirectory)
                .SetDirectory(SelectedVersion.Directory)
                .SetRemoteUrl(SelectedVersion.RemoteUrl)
                .SetPriority(SelectedVersion.Priority);
        }
        #endregion

        #region Constructor

        public OperationModeViewModel(string name, string displayName, OperationModeVersionViewModel version)
        {
            DisplayName = displayName;
            Name = name;
            SelectedVersion = version;
            AvailableVersions = new List<OperationModeVersionViewModel>(1) { version };

            // Modes missing from the table keep Description and Icons null.
            if (_operationModeDisplayContent.TryGetValue(DisplayName, out var result))
            {
                Description = result.Item1;
                Icons = result.Item2;
            }
        }
        #endregion
    }
}
