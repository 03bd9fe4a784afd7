using System;
using System.Configuration;
using System.Collections.Specialized;

namespace ApplianceFinder
{
    /// <summary>
    /// All values are read from appSettings once, on first use of the class. The two interval keys
    /// must be present and hold whole numbers; otherwise that first use fails with a
    /// TypeInitializationException.
    /// </summary>
    public class Constants
    {
        private static readonly NameValueCollection _appSettings = ConfigurationSettings.AppSettings;

        // name of appliance setup folders at installation drives
        public static readonly string INSTALLER_FOLDER_NAME = _appSettings["INSTALLER_FOLDER_NAME"];
        // regex for detection of finder version associated to installer in installation drives
        // for finder 2.0 version detection, its absence indicates an older version
        public static readonly string FINDER_VERSION_REGEX_MASK = _appSettings["FINDER_VERSION_REGEX_MASK"];
        // file extention of installer files
        public static readonly string INSTALLER_FILE_EXTENTION = _appSettings["INSTALLER_FILE_EXTENTION"];
        // format for filtering out separate cameras in DIBOS installer 
        public static readonly string SEARCH_FILTER_FORMAT = _appSettings["SEARCH_FILTER_FORMAT"];
        // executable to eject all removable drives
        public static readonly string SHUTDOWN_FILENAME = _appSettings["SHUTDOWN_FILENAME"];
        // parameters for executable to eject all removable drives
        public static readonly string SHUTDOWN_PARAMETERS = _appSettings["SHUTDOWN_PARAMETERS"];
        // regex for build version extraction from filename
        public static readonly string BUILD_VERSION_MASK = _appSettings["BUILD_VERSION_MASK"];
        // minimum required certificates subject name of installers
        public static readonly string CERTIFICATE_SUBJECT_NAME = _appSettings["CERTIFICATE_SUBJECT_NAME"];
        // check drives every x ms
        public static readonly int REFRESH_DRIVE_SCAN_INTERVAL_MS = Convert.ToInt32(_appSettings["REFRESH_DRIVE_SCAN_INTERVAL_MS"].ToLower());
        // upload progress animation time
        public static readonly int INSTALLATION_PROGRESS_INTERVAL_MS = Convert.ToInt32(_appSettings["INSTALLATION_PROGRESS_INTERVAL_MS"].ToLower());

        /// <summary>
        /// File name only; ShowLicense looks for it in the executable's folder.
        /// </summary>
        public static readonly string EULA_FILENAME = _appSettings["EULA_FILENAME"];
    }
}
