/*
 * Nested structs act only as namespaces for compile-time string constants used by both custom
 * actions. Each Apps entry names one component's process, Windows service, Scoop package, registry
 * locations, certificate subjects or folders. Paths holds fixed or relative file-system locations.
 * Because these are const fields, their values are compiled into the calling code. Changing a
 * value here needs a rebuild of each caller.
 */
namespace SystemManager.Package.CA
{
    public struct Constants
    {
        /// <summary>
        /// Many entries share the member names PROCESS_NAME, SERVICE_NAME and SCOOP_PACKAGE_NAME,
        /// so CleanUp can pass the same three members for each component. Entries with only
        /// SCOOP_PACKAGE_NAME are handled by a bare package uninstall.
        /// </summary>
        public struct Apps
        {
            public readonly struct Git
            {
                public const string SCOOP_PACKAGE_NAME = "git";
            }

            public struct SelreDorInstallValidation
            {
                public const string SCOOP_PACKAGE_NAME = "selredor-install-validation";
            }

            public struct SelreDorSelfUpdateValidation
            {
                public const string SCOOP_PACKAGE_NAME = "selredor-self-update-validation";
            }

            public struct SelreDorLogCollector
            {
                public const string SCOOP_PACKAGE_NAME = "selredor-log-collector";
            }

            public struct SelreDorLegacy
            {
                public const string SCOOP_PACKAGE_NAME = "selredor-legacy";
                /// <summary>
                /// Absolute folder path that CleanUp deletes after uninstalling the legacy package.
                /// </summary>
                public const string DIRECTORY = @"C:\ProgramData\Ixdalin\SelreDorService\Config";
            }

            public struct CameraConfiguration
            {
                /// <summary>
                /// Process names are passed verbatim to HelperProcesses.KillProcess. Some include
                /// ".exe" and some do not.
                /// </summary>
                public const string PROCESS_NAME = "ixdalin-dms.exe";
                /// <summary>
                /// Service names serve two purposes: cleanup removes the service, and the
                /// installation validation checks that it is Running.
                /// </summary>
                public const string SERVICE_NAME = "Ixdalin.CameraConfiguration";
                public const string SCOOP_PACKAGE_NAME = "cameraconfiguration";
            }

            public struct ConfigurationProvider
            {
                public const string PROCESS_NAME = "ConfigurationProvider";
                public const string SERVICE_NAME = "Ixdalin.ConfigurationProvider";
                public const string SCOOP_PACKAGE_NAME = "configurationprovider";
                /// <summary>
                /// The path carries no hive prefix, so which hive is opened depends on
                /// HelperRegistry.
                /// </summary>
                public const string REGISTRY_SUPPORT_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\Ixdalin Video Management System";
                public const string REGISTRY_SUPPORT_VALUE = "SupportSystemManagement";
            }

            public struct Sudo
            {
                public const string SCOOP_PACKAGE_NAME = "sudo";
            }

            public readonly struct ScoopUpdater
            {
                public const string SCOOP_PACKAGE_NAME = "scoop-updater";
            }

            /// <summary>
            /// Has no process or service. It groups the signing certificate subject and the
            /// registry key whose values CleanUp deletes. The validation action also reads and
            /// deletes "IsSuperMicroDip" under this key.
            /// </summary>
            public struct SelreDor
            {
                public const string SIGNING_CERTIFICATE_SUBJECT = "IxdalinSelreDorSigning";
                public const string REGISTRY_PATH = @"SOFTWARE\Ixdalin Sicherheitssysteme GmbH\System Management Service";
                /// <summary>
                /// Despite the REGISTRY_PATH_ prefix, each of these is a value name under
                /// REGISTRY_PATH, not a path.
                /// </summary>
                public const string REGISTRY_PATH_DIP73_COMPATIBLE = "DIP73Compatible";
                public const string REGISTRY_PATH_INSTALLING_OP_MODE = "InstallingDIPOperationMode";
                public const string REGISTRY_PATH_ON_GOING_OPERATION = "OnGoingOperation";
                public const string REGISTRY_PATH_REMAINING_COMMANDS = "RemainingCommands";
                public const string REGISTRY_PATH_REQUESTERS_REGISTERED = "RequestersRegistered";

            }

            public struct SD5
            {
                /// <summary>
                /// Used only by the validation check. Cleanup uninstalls the sd5 package but does
                /// not remove this service directly.
                /// </summary>
                public const string SERVICE_NAME = "sd5";
                public const string SCOOP_PACKAGE_NAME = "sd5";
            }

            public struct Executor
            {
		        public const string PROCESS_NAME = "Installation.Executor";
                public const string SERVICE_NAME = "Ixdalin.SelreDor.Executor";
                public const string SCOOP_PACKAGE_NAME = "selredor-executor";
            }

            public struct Commander
            {
                public const string PROCESS_NAME = "Installation.Commander";
                public const string SERVICE_NAME = "Ixdalin.SelreDor.Commander";
                public const string SCOOP_PACKAGE_NAME = "selredor-commander";
            }

            public struct Mosquitto
            {
                public const string PROCESS_NAME = "mosquitto";
                public const string SERVICE_NAME = "mosquitto";
                public const string SCOOP_PACKAGE_NAME = "mosquitto";
            }

            public struct HealthMonitor
            {
                public const string PROCESS_NAME = "HealthMonitor";
                public const string SERVICE_NAME = "Ixdalin.HealthMonitor";
                public const string SCOOP_PACKAGE_NAME = "healthmonitor";
            }

            public struct CloudConnector
            {
                public const string PROCESS_NAME = "gatewayadminsvc";
                /// <summary>
                /// PROCESS_NAME_2 and PROCESS_NAME_3 are killed directly before UninstallComponent
                /// handles PROCESS_NAME, the service and the package.
                /// </summary>
                public const string PROCESS_NAME_2 = "suite-connector";
                public const string PROCESS_NAME_3 = "file-upload";
                public const string SERVICE_NAME = "Ixdalin.CloudConnector";
                public const string SCOOP_PACKAGE_NAME = "cloud-connector";
                /// <summary>
                /// Application event log source key. REGISTRY_KEY is the subkey that is removed
                /// together with its tree.
                /// </summary>
                public const string REGISTRY_PATH = @"SYSTEM\CurrentControlSet\Services\EventLog\Application";
                public const string REGISTRY_KEY = "GatewayAdminSvc";
            }

            public struct SelreDorUI
            {
                public const string PROCESS_NAME = "SelreDor.UI";
                public const string SERVICE_NAME = "Ixdalin.SelreDor.UI";
                public const string SCOOP_PACKAGE_NAME = "selredor-ui";
                /// <summary>
                /// A file name only. CleanUp joins it to the public desktop and to the Start Menu
                /// Programs folder.
                /// </summary>
                public const string SHORTCUT = "DIVAR IP System Manager.lnk";
                /// <summary>
                /// One subject is used for removal from two machine stores, Root and My.
                /// </summary>
                public const string HTTPS_CERTIFICATE_SUBJECT = "IxdalinSelreDor";
            }

            public struct SelreDorUICertificate
            {
                public const string SCOOP_PACKAGE_NAME = "selredor-ui-certificate";
            }
        }

        public struct Paths
        {
            public struct Scoop
            {
                public const string USERDATA_PATH = @".config\scoop";
                public const string SYSTEMDATA_PATH = @"C:\Windows\System32\Config\systemprofile\.config\scoop";
            }

            public struct SelreDor
            {
                /// <summary>
                /// Relative path that CleanUp combines with the PDATA base folder.
                /// </summary>
                public const string PDATA_PACKAGES_FOLDER_PATH = @"Ixdalin\SelreDorService\packages";
            }

            public struct System
            {
                /// <summary>
                /// Fixed public desktop folder, joined with the UI shortcut name during cleanup.
                /// </summary>
                public const string PUBLIC_DESKTOP = @"C:\Users\Public\Desktop";
            }
        }
    }
}
