/*
 * Stops and unregisters Windows services during installation work. The name-based overload finds a
 * service by case-insensitive name, stops it within a ten-minute limit and uninstalls it through
 * ServiceInstaller, returning true on the first match. It returns false when no service matches.
 * The controller-based overload stops the given service, waits up to twenty seconds, then runs
 * sc.exe delete on its name.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace SystemManager.Utils
{
    public static class HelperWindowsServices
    {
        public static bool RemoveWindowsService(Session session, string name)
        {
            // Returning inside the loop means at most one matching service is handled per call.
            foreach (var service in ServiceController.GetServices().Where(controller => string.Compare(controller.ServiceName, name, StringComparison.OrdinalIgnoreCase) == 0))
            {
                session?.Log("Removing service '" + name + "'", "RemoveService");

                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    // WaitForStatus throws its own timeout exception when the limit passes; the
                    // status check below is a second guard.
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(10));
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        throw new System.TimeoutException("Timeout waiting on service '" + service.ServiceName + "' to stop. Service status = " + service.Status.ToString());
                    }
                }

                using (var installer = new ServiceInstaller())
                {
                    // Uninstall runs with a new, empty InstallContext and no saved state.
                    installer.Context = new InstallContext();
                    installer.ServiceName = service.ServiceName;
                    // The controller is disposed before uninstalling; only the name copied above
                    // is used afterwards.
                    service.Dispose();
                    installer.Uninstall(null);
                }

                return true;
            }

            foreach (var service in ServiceController.GetServices().Where(controller => controller.ServiceName.Equals(name)))
            {
                session?.Log("Could not remove service '" + name + "'", "RemoveService");
                return false;
            }

            return false;
        }

        public static void RemoveWindowsService(Session session, ServiceController service)
        {
            if (service == null)
            {
                return;
            }

            if (service.CanStop)
            {
                session.Log("Stopping service {0}", service.DisplayName);
                service.Stop();
            }

            // Waits even when the service could not be stopped. If it does not reach Stopped
            // within 20 seconds, WaitForStatus throws and sc.exe is not run.
            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
            session.Log("Service stopped {0}", service.DisplayName);

            session.Log("Removing service {0}", service.DisplayName);
            Process deleteService = new Process();
            deleteService.StartInfo.FileName = "sc.exe";
            // The name is quoted so a name containing spaces reaches sc.exe as one argument; the
            // call then blocks until sc.exe exits.
            deleteService.StartInfo.Arguments = "delete \"" + service.ServiceName + "\"";
            deleteService.Start();
            deleteService.WaitForExit();
        }
    }
}
