/*
 * Holds registry path and value-name constants under the nested Windows.Key.Registry structs, one
 * partial part of the Windows struct.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.WindowsPlatform.Akka;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal partial struct Windows
{
    #region Structures

    public partial struct Key
    {
        public partial struct Registry
        {
            public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            /// <summary>
            /// S-1-5-18 is the LocalSystem account SID, so this path reaches per-machine installer
            /// product data.
            /// </summary>
            public const string UserDataProductsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products";
            public const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

            public partial struct Patches
            {
                /// <summary>
                /// Relative subkey names, not full paths like the keys above.
                /// </summary>
                public const string Root = "Patches";
                public const string InstallProperties = "InstallProperties";
            }

            public partial struct Software
            {
                /// <summary>
                /// Value names read inside a key, not paths.
                /// </summary>
                public const string DisplayName = "DisplayName";
                public const string Publisher = "Publisher";
                public const string DisplayVersion = "DisplayVersion";
            }
        }
    }

    #endregion
}
