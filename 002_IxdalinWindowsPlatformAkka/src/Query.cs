/*
 * Groups WMI query text, property names and namespace paths as constants on Windows.Query, another
 * partial part of the Windows struct that also holds the registry keys.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ixdalin.WindowsPlatform.Akka;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal partial struct Windows
{
    #region Structures

    public partial struct Query
    {
        public const string Processor = "SELECT * from Win32_Processor";
        public const string PhysicalMemory = "SELECT * FROM Win32_PhysicalMemory";
        public const string BIOS = "SELECT * FROM Win32_Bios";
        public const string OperatingSystem = "SELECT * FROM Win32_OperatingSystem";
        /// <summary>
        /// The C# escapes put two backslashes per separator into the WQL text, and WQL reads each
        /// pair as one, so the match is on ROOT\mssmbios\0000_0.
        /// </summary>
        public const string SystemInformation = "SELECT * FROM MS_SystemInformation Where InstanceName=\"ROOT\\\\mssmbios\\\\0000_0\"";
        public const string ComputerSystem = "SELECT * FROM Win32_ComputerSystem";

        public struct Key
        {
            public struct Hardware
            {
                public const string Model = "Model";
                public const string SystemSKU = "SystemSKU";
                public const string Manufacturer = "Manufacturer";
                public const string DNSHostName = "DNSHostName";
                public const string SerialNumber = "SerialNumber";
                /// <summary>
                /// CPU and RAM map to the Name property of Win32_Processor and the Capacity
                /// property of Win32_PhysicalMemory; Capacity is in bytes per memory module.
                /// </summary>
                public const string CPU = "Name";
                public const string RAM = "Capacity";
            }

            public struct OperationSystem
            {
                public const string Name = "Name";
                public const string Version = "Version";
                public const string BuildNumber = "BuildNumber";
                /// <summary>
                /// UBR is a value stored under the registry key in Key.Registry.CurrentVersionKey,
                /// not a Win32_OperatingSystem property.
                /// </summary>
                public const string UpdateBuildName = "UBR";
                public const string InstallDate = "InstallDate";
                public const string LastBootUpTime = "LastBootUpTime";
            }
        }

        public partial struct Scope
        {
            /// <summary>
            /// The first two are full paths in which \\. means the local machine; CIMV2_BIOS names
            /// the CIMV2 namespace as a relative path with no machine prefix.
            /// </summary>
            public const string WMI = @"\\.\ROOT\WMI";
            public const string CIMV2 = @"\\.\ROOT\CIMV2";
            public const string CIMV2_BIOS = @"root\CIMV2";
        }
    }

    #endregion
}
