/*
 * Holds string constants grouped in nested structs, so callers write paths such as
 * PlatformInfo.Hardware.Key.Model. The structs hold no instance data and serve only as named
 * groups. Regions split them by the query they serve: hardware, operating system, and software,
 * the last including registry paths and subkey names.
 */
namespace Ixdalin.WindowsPlatform.Akka;

public struct PlatformInfo
{
    #region MapHardware

    public struct Hardware
    {
        public struct Key
        {
            public const string Model        = "Model";
            public const string SystemSKU    = "SystemSKU";
            public const string Manufacturer = "Manufacturer";
            public const string DNSHostName  = "DNSHostName";
            public const string SerialNumber = "SerialNumber";
            /// <summary>
            /// The constant names CPU and RAM differ from their values, so lookups with them use
            /// the keys "Name" and "Capacity".
            /// </summary>
            public const string CPU          = "Name";
            public const string RAM          = "Capacity";
        }
    }

    #endregion MapHardware

    #region MapOperationSystemInfo

    public struct OperationSystem
    {
        public struct Key
        {
            /// <summary>
            /// OperationSystem.Key.Name has the same value as Hardware.Key.CPU, so the two are told
            /// apart only by which group a caller uses.
            /// </summary>
            public const string Name        = "Name";
            public const string Version     = "Version";
            public const string BuildNumber = "BuildNumber";
        }
    }

    #endregion MapOperationSystemInfo

    #region MapSoftwareInfo

    public struct RegistryKey
    {
        public struct Key
        {
            /// <summary>
            /// Both registry paths are relative, with no hive prefix, and use backslash separators
            /// in verbatim strings.
            /// </summary>
            public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            public const string UserDataProductsKey =
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products";
        }

        public struct Patches
        {
            public struct Key
            {
                /// <summary>
                /// These are single subkey names rather than full paths, and they contain no
                /// separators.
                /// </summary>
                public const string InstallProperties = "InstallProperties";
                public const string Patches           = "Patches";
            }
        }
    }

    public struct Software
    {
        public struct Key
        {
            /// <summary>
            /// Value names read per installed software entry.
            /// </summary>
            public const string DisplayName    = "DisplayName";
            public const string Publisher      = "Publisher";
            public const string DisplayVersion = "DisplayVersion";
        }
    }

    #endregion MapSoftwareInfo
}
