/*
 * Nested structs hold fixed names, versions and registry paths for the installer's requirement
 * checks: the native and WOW6432Node uninstall paths, a minimum product version, and the System
 * Manager's display name, version and operation-mode registry location.
 */
using System;

namespace SystemManager.Requirements.CA
{
    public struct Constants
    {
        #region Operating System
        public struct System
        {
            public struct Keys
            {
                public const string MICROSOFT_UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                public const string WOW6432_UNINSTALL = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

                /// <summary>
                /// Lists native first, then the 32-bit-on-64 view, so one loop covers both
                /// uninstall lists.
                /// </summary>
                public static readonly string[] UNINSTALL_KEYS = new string[]
                {
                    Keys.MICROSOFT_UNINSTALL,
                    Keys.WOW6432_UNINSTALL,
                };
            }
        }
        #endregion

        #region Gartevo
        public struct Gartevo
        {
            public const string NAME = "Ixdalin Video Management System";

            /// <summary>
            /// Parsed when the struct's statics are first used; a malformed string would throw from
            /// the type initializer.
            /// </summary>
            public static readonly Version MIN_VERSION = Version.Parse("11.1.1.65");
        }
        #endregion

        #region SystemManager
        public struct SystemManager
        {
            /// <summary>
            /// ValidateDeviceCA finds the installer window by looking for this text in msiexec
            /// window titles.
            /// </summary>
            public const string NAME = "DIVAR IP System Manager";

            public const string VERSION = "2.5.0";
            public const string DIP_OPERATION_MODE_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
            public const string DIP_OPERATION_MODE_KEY  = "DIPOperationMode";
            public const string DIP_LEGACY              = "LegacyDIP";
        }
        #endregion
    }
}
