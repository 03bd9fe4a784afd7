/*
 * Keeps the list of installers found on the computer's drives, keyed by full path. Each
 * UpdateAvailableInstaller call first drops entries whose file is gone. It then scans every
 * drive's installer folder for file names matching a pattern built from the known installers and
 * adds the matches that have known details. AvaiableInstallers_HasChanged is raised only when the
 * list actually changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ApplianceFinder.Properties;

namespace ApplianceFinder
{
    internal class AFModel
    {
        internal delegate void AvaiableInstallersChangedNotifier(object sender, EventArgs e, Dictionary<string, ApplianceInstallerInfo> avaiableInstaller);
        /// <summary>
        /// Raised without a null check, so a handler must be attached before the first update that
        /// changes the list.
        /// </summary>
        internal event AvaiableInstallersChangedNotifier AvaiableInstallers_HasChanged;
        private static AFModel s_instance;
        /// <summary>
        /// Keyed by full installer path, so each file appears once; it is passed as is to handlers.
        /// </summary>
        private Dictionary<string, ApplianceInstallerInfo> m_availableInstaller = new Dictionary<string, ApplianceInstallerInfo>();


        internal static AFModel TheModel
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AFModel();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Private, so the only instance comes from TheModel.
        /// </summary>
        private AFModel()
        {
        }

        internal void UpdateAvailableInstaller()
        {
            bool hasChanged = false;

            var driveInfos = DriveInfo.GetDrives();
            var installer = new List<string>();
            var removeFileName = new List<string>();
            // Missing files are collected first and removed afterwards, because the dictionary
            // can't be changed while it is enumerated.
            foreach (var fileName in m_availableInstaller)
            {
                if (!File.Exists(fileName.Key))
                {
                    removeFileName.Add(fileName.Key);
                    hasChanged = true;
                }
            }

            foreach (var removal in removeFileName)
            {
                m_availableInstaller.Remove(removal);
            }

            foreach (var driveInfo in driveInfos)
            {
                installer.AddRange(GetInstallterWithCorrectNameConvention(driveInfo));
            }

            foreach (var insaller in installer)
            {
                if (string.IsNullOrWhiteSpace(insaller))
                {
                    continue;
                }

                var details = ApplianceInstallerInfo.GetKnowInstallerDetails(insaller);
                // Files without known details are not stored, so they are checked again on every
                // scan.
                if (details != null && !m_availableInstaller.ContainsKey(insaller))
                {
                    m_availableInstaller.Add(insaller, new ApplianceInstallerInfo(insaller, details));
                    hasChanged = true;
                }
            }

            if (hasChanged)
            {
                AvaiableInstallers_HasChanged(this, EventArgs.Empty, m_availableInstaller);
            }
        }

        private List<string> GetInstallterWithCorrectNameConvention(DriveInfo driveInfo)
        {
            // The drive's root name followed by the installer folder, e.g. C:\ plus
            // INSTALLER_FOLDER_NAME.
            var rootFolder = driveInfo.Name + Constants.INSTALLER_FOLDER_NAME;
            // The pattern is (name1|name2|...) followed by the version mask and the extension,
            // with each name inserted as regex text.
            var regex = "(";
            for (int i = 0; i < Settings.Default.KnowInstallers.Count; i++)
            {
                var installer = Settings.Default.KnowInstallers[i];
                regex += installer.Installer + "|";
            }
            regex = regex.Substring(0, regex.Length - 1);
            regex += ")" + Constants.FINDER_VERSION_REGEX_MASK + Constants.INSTALLER_FILE_EXTENTION;
            var installerFiles = new List<string>();
            // Drives without the folder, or drives that are not ready, add nothing.
            if (Directory.Exists(rootFolder))
            {
                var installers = Directory.GetFiles(rootFolder);

                foreach (var remoteInstaller in installers)
                {
                    // Matched against the full path and not anchored here, so a match anywhere in
                    // the path counts.
                    Match match = Regex.Match(remoteInstaller, regex);
                    if (match.Success)
                    {
                        installerFiles.Add(remoteInstaller);
                    }
                }
            }

            return installerFiles;
        }
    }
}
