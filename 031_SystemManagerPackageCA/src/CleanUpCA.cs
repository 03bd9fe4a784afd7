/*
 * Windows Installer custom action for uninstall that removes components one after another in a
 * fixed order. For each component it kills the process, removes the Windows service and uninstalls
 * the Scoop package, then deletes leftover registry values, folders, shortcuts and certificates.
 * Every process kill shares the one Timeout. The Scoop cache is cleared only after all package
 * uninstalls, and the service registry values and packages folder are handled last. Step results
 * are logged but never checked, so CleanUp returns Success once every step has run.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using SystemManager.Utils;
using static SystemManager.Package.CA.Constants;

namespace SystemManager.Package.CA
{
    public class CleanUpCA
    {
        /// <summary>
        /// Wait limit handed to every HelperProcesses.KillProcess call in this class, whether made
        /// directly or through UninstallComponent.
        /// </summary>
        private static TimeSpan Timeout = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Entry point the installer calls by this method name. The order below matters: the
        /// CloudConnector helper processes are killed before their component is uninstalled, and
        /// the cache clean follows every package uninstall.
        /// </summary>
        [CustomAction]
        public static ActionResult CleanUp(Session session)
        {
            session?.Log("Starting Uninstall CleanUP Process...");

            // Executor Service
            UninstallComponent(
                session,
                Apps.Executor.PROCESS_NAME,
                Apps.Executor.SERVICE_NAME,
                Apps.Executor.SCOOP_PACKAGE_NAME);

            // Commander Service
            UninstallComponent(
                session,
                Apps.Commander.PROCESS_NAME,
                Apps.Commander.SERVICE_NAME,
                Apps.Commander.SCOOP_PACKAGE_NAME);

            // CameraConfiguration
            UninstallComponent(
                session,
                Apps.CameraConfiguration.PROCESS_NAME,
                Apps.CameraConfiguration.SERVICE_NAME,
                Apps.CameraConfiguration.SCOOP_PACKAGE_NAME);

            // Configuration Provider
            UninstallComponent(
                session,
                Apps.ConfigurationProvider.PROCESS_NAME,
                Apps.ConfigurationProvider.SERVICE_NAME,
                Apps.ConfigurationProvider.SCOOP_PACKAGE_NAME);
            // Only the Configuration Provider has an extra registry value to remove, and it is
            // removed after its process, service and package are gone.
            HelperRegistry.RemoveRegistryValue(session, Apps.ConfigurationProvider.REGISTRY_SUPPORT_PATH, Apps.ConfigurationProvider.REGISTRY_SUPPORT_VALUE);

            // Health Monitor
            UninstallComponent(
                session,
                Apps.HealthMonitor.PROCESS_NAME,
                Apps.HealthMonitor.SERVICE_NAME,
                Apps.HealthMonitor.SCOOP_PACKAGE_NAME);

            // SD5
            UnInstallScoopPackages(session, Apps.SD5.SCOOP_PACKAGE_NAME);

            // SelreDorUI
            UninstallComponent(
                session,
                Apps.SelreDorUI.PROCESS_NAME,
                Apps.SelreDorUI.SERVICE_NAME,
                Apps.SelreDorUI.SCOOP_PACKAGE_NAME);

            // SelreDorUICertificate
            UnInstallScoopPackages(session, Apps.SelreDorUICertificate.SCOOP_PACKAGE_NAME);
            // The legacy package has no process or service constants, so only its Scoop package is
            // uninstalled before its fixed config folder is removed.
            UnInstallScoopPackages(session, Apps.SelreDorLegacy.SCOOP_PACKAGE_NAME);

            // SelreDorLegacy folder
            HelperSystem.RemoveFolder(session, Apps.SelreDorLegacy.DIRECTORY);

            // Scoop Updater
            UnInstallScoopPackages(session, Apps.ScoopUpdater.SCOOP_PACKAGE_NAME);

            // SelreDorUI Shortcut
            HelperSystem.RemoveFile(session, Path.Combine(Paths.System.PUBLIC_DESKTOP, Apps.SelreDorUI.SHORTCUT));
            // The same shortcut file name is removed from the public desktop and from the
            // all-users Start Menu "Programs" folder.
            HelperSystem.RemoveFile(session, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", Apps.SelreDorUI.SHORTCUT));


            // Removing Certificates
            HelperCertificate.RemoveCertificate(session, StoreName.Root, StoreLocation.LocalMachine, Apps.SelreDor.SIGNING_CERTIFICATE_SUBJECT);
            // The HTTPS subject is removed from both the machine Root store and the machine
            // personal (My) store. The signing subject is removed from Root only.
            HelperCertificate.RemoveCertificate(session, StoreName.Root, StoreLocation.LocalMachine, Apps.SelreDorUI.HTTPS_CERTIFICATE_SUBJECT);
            HelperCertificate.RemoveCertificate(session, StoreName.My, StoreLocation.LocalMachine, Apps.SelreDorUI.HTTPS_CERTIFICATE_SUBJECT);

            // FileUploadClient
            HelperProcesses.KillProcess(session, Apps.CloudConnector.PROCESS_NAME_3, Timeout);

            // SuiteConnector
            HelperProcesses.KillProcess(session, Apps.CloudConnector.PROCESS_NAME_2, Timeout);

            // Cloud Connector
            UninstallComponent(
                session,
                Apps.CloudConnector.PROCESS_NAME,
                Apps.CloudConnector.SERVICE_NAME,
                Apps.CloudConnector.SCOOP_PACKAGE_NAME);
            // Removes the GatewayAdminSvc subkey, including its subtree, from the Application
            // event log sources key.
            HelperRegistry.RemoveRegistryTreeSubKey(session, Apps.CloudConnector.REGISTRY_PATH, Apps.CloudConnector.REGISTRY_KEY);

            // Eclipse Mosquitto
            UninstallComponent(
                session,
                Apps.Mosquitto.PROCESS_NAME,
                Apps.Mosquitto.SERVICE_NAME,
                Apps.Mosquitto.SCOOP_PACKAGE_NAME);

            // Sudo
            UnInstallScoopPackages(session, Apps.Sudo.SCOOP_PACKAGE_NAME);

            // Install Validation
            UnInstallScoopPackages(session, Apps.SelreDorInstallValidation.SCOOP_PACKAGE_NAME);

            // Self Update Validation
            UnInstallScoopPackages(session, Apps.SelreDorSelfUpdateValidation.SCOOP_PACKAGE_NAME);

            // Log Collector
            UnInstallScoopPackages(session, Apps.SelreDorLogCollector.SCOOP_PACKAGE_NAME);

            // Git
            UnInstallScoopPackages(session, Apps.Git.SCOOP_PACKAGE_NAME);

            // Scoop Cache
            ScoopCleanCache(session);

            // Delete SelreDorService Registries
            HelperRegistry.RemoveRegistryValue(session, Apps.SelreDor.REGISTRY_PATH, Apps.SelreDor.REGISTRY_PATH_DIP73_COMPATIBLE);
            // Each value is deleted by name under one shared key. The key itself is left in place.
            HelperRegistry.RemoveRegistryValue(session, Apps.SelreDor.REGISTRY_PATH, Apps.SelreDor.REGISTRY_PATH_INSTALLING_OP_MODE);
            HelperRegistry.RemoveRegistryValue(session, Apps.SelreDor.REGISTRY_PATH, Apps.SelreDor.REGISTRY_PATH_ON_GOING_OPERATION);
            HelperRegistry.RemoveRegistryValue(session, Apps.SelreDor.REGISTRY_PATH, Apps.SelreDor.REGISTRY_PATH_REMAINING_COMMANDS);
            HelperRegistry.RemoveRegistryValue(session, Apps.SelreDor.REGISTRY_PATH, Apps.SelreDor.REGISTRY_PATH_REQUESTERS_REGISTERED);
            // Joins a relative packages path onto the PDATA base folder and deletes the result.
            HelperSystem.DeleteFolder(session, Path.Combine(ConstantsUtils.System.Paths.PDATA, Paths.SelreDor.PDATA_PACKAGES_FOLDER_PATH));

            // Success is returned whatever the logged exit codes were, so a failed uninstall step
            // does not fail the uninstall.
            return ActionResult.Success;
        }

        /// <summary>
        /// Each step runs only when its name is not null, empty or whitespace, so a component can
        /// skip any step. The steps run in a fixed order: kill the process, remove the service,
        /// uninstall the package.
        /// </summary>
        private static void UninstallComponent(
            Session session,
            string processName,
            string serviceName,
            string scoopPackageName)
        {
            if (!string.IsNullOrWhiteSpace(processName))
            {
                HelperProcesses.KillProcess(
                    session,
                    processName,
                    Timeout);
            }

            if (!string.IsNullOrWhiteSpace(serviceName))
            {
                HelperWindowsServices.RemoveWindowsService(
                session,
                serviceName);
            }

            if (!string.IsNullOrWhiteSpace(scoopPackageName))
            {
                UnInstallScoopPackages(
                session,
                scoopPackageName);
            }
        }

        /// <summary>
        /// Runs "scoop uninstall &lt;package&gt;" inside a hidden PowerShell process and blocks
        /// until it exits. It returns the exited Process so callers could read ExitCode, though
        /// CleanUp ignores it. Example: "git" gives the arguments " scoop uninstall git ".
        /// </summary>
        private static Process UnInstallScoopPackages(Session session, string package)
        {
            var arguments = " scoop uninstall " + package + " ";

            // Uninstalling scoop itself asks for confirmation, so 'y' is piped into a nested
            // PowerShell that runs the uninstall.
            if (package.Equals("scoop"))
            {
                arguments = "echo 'y' | powershell scoop uninstall scoop";
            }

            // No shell and no window, with both streams redirected so that everything the command
            // prints ends up in the installer log.
            var psi = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Arguments = arguments
            };

            Process proc = Process.Start(psi);
            // stderr is drained asynchronously while stdout is read to the end. Reading both
            // synchronously one after the other could deadlock if the child fills the unread pipe.
            var error = proc.StandardError.ReadToEndAsync();
            var output = proc.StandardOutput.ReadToEnd();
            // ExitCode is only valid after the process has exited, so the wait must come before
            // the logging below.
            proc.WaitForExit();

            // Result waits for the stderr read to finish. By now the process has exited, so the
            // stream is closed.
            session.Log(error.Result);
            session.Log(output);
            session.Log("Package: " + package + " uninstalled: " + proc.ExitCode);

            return proc;
        }

        /// <summary>
        /// Uses the same hidden-PowerShell pattern as UnInstallScoopPackages. Here "scoop cache rm
        /// *" removes every cached download, and the exit code is only logged.
        /// </summary>
        private static  Process ScoopCleanCache(Session session)
        {
            var arguments = " scoop cache rm * ";
            var psi = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Arguments = arguments
            };

            Process proc = Process.Start(psi);
            var error = proc.StandardError.ReadToEndAsync();
            var output = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();

            session.Log(error.Result);
            session.Log(output);
            session.Log("Cache cleaned: " + proc.ExitCode);

            return proc;
        }
    }
}
