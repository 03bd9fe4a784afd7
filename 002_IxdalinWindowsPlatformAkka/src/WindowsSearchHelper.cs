/*
 * Holds WQL query text and WMI namespace paths: constants pair a query with its scope, and methods
 * return fixed query strings.
 */
namespace Ixdalin.WindowsPlatform.Akka
{
    public static class WindowsSearchHelper
    {
        /// <summary>
        /// The quadrupled backslashes become escaped backslashes inside the WQL quoted instance
        /// name.
        /// </summary>
        public const string SearchSystemInformation = "SELECT * FROM MS_SystemInformation Where InstanceName=\"ROOT\\\\mssmbios\\\\0000_0\"";
        /// <summary>
        /// Evaluates to \\.\ROOT\WMI on the local machine.
        /// </summary>
        public const string Scope_WMI = "\\\\.\\ROOT\\WMI";
        public const string SearchComputerSystem = "SELECT * FROM Win32_ComputerSystem";
        public const string Scope_CIMV2 = "\\\\.\\ROOT\\CIMV2";

        public static string SearchOperationSystem() => "SELECT * FROM Win32_OperatingSystem";

        public static string SearchProcessor() => "select * from Win32_Processor";

        public static string SearchMemory() => "SELECT * FROM Win32_PhysicalMemory";

        public static string SearchSerialNumber() => "SELECT * FROM Win32_Bios";

        /// <summary>
        /// Names the CIMV2 namespace without the local machine prefix.
        /// </summary>
        public static string SearchSerialNumberScope() => "root\\CIMV2";
    }
}
