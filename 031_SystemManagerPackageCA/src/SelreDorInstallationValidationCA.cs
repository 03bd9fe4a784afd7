/*
 * Post-install custom action that decides whether the installation stands by checking that the
 * product's Windows services are Running. First it reads and deletes a one-shot registry flag.
 * Then it returns early when the IGNOREFINALVALIDATION property parses to 1. The services are
 * checked one by one, some only when the matching INSTALL* property is "1". The first service not
 * Running shows an error message and returns Failure, which fails the installation.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.ServiceProcess;
using SystemManager.Utils;

namespace SystemManager.Package.CA
{
    public class SelreDorInstallationValidationCA
    {      
        [CustomAction]
        public static ActionResult SelreDorInstallationValidation(Session session)
        {
            session.Log("Starting services");
            // The flag is read and then deleted before any early return, so it is consumed even
            // when validation is skipped or fails.
            var isDip73 = HelperRegistry.GetRegistryValue<bool>(session, Constants.Apps.SelreDor.REGISTRY_PATH, "IsSuperMicroDip");
            HelperRegistry.RemoveRegistryValue(session, Constants.Apps.SelreDor.REGISTRY_PATH, "IsSuperMicroDip");

	        // A missing or non-numeric property fails TryParse and keeps validation on. Any text
	        // that parses to 1, such as "01", skips it.
	        var shouldValidatationBeIgnored = Int32.TryParse(session["IGNOREFINALVALIDATION"], out int value) && value == 1 ;
            if (shouldValidatationBeIgnored)
            {
                session.Log("Warning: Final validation is ignored.");
                return ActionResult.Success; // Ignore the final validation
            }

            var hasSD5 = session["INSTALLSUPERDOCTOR"];
            var hasUI = session["INSTALLUI"];
            var hasCloudConnector = session["INSTALLCLOUDCONNECTOR"];
               
            // Checks stop at the first service not Running, so the log shows only that one
            // failure.
            if (!CheckWinServiceIsRunning(session, Constants.Apps.Executor.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (!CheckWinServiceIsRunning(session, Constants.Apps.Commander.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (!CheckWinServiceIsRunning(session, Constants.Apps.CameraConfiguration.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (!CheckWinServiceIsRunning(session, Constants.Apps.ConfigurationProvider.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (hasUI.Equals("1") && !CheckWinServiceIsRunning(session, Constants.Apps.SelreDorUI.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (hasCloudConnector.Equals("1") && !CheckWinServiceIsRunning(session, Constants.Apps.CloudConnector.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            if (!CheckWinServiceIsRunning(session, Constants.Apps.Mosquitto.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            // The SD5 service is required only when the registry flag was true and
            // INSTALLSUPERDOCTOR is "1".
            if (isDip73 && hasSD5.Equals("1") && !CheckWinServiceIsRunning(session, Constants.Apps.SD5.SERVICE_NAME))
            {
                return ReturnFailureMessage(session);
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// The ServiceController constructor does not touch the service. Reading Status throws for
        /// an unknown service name, which the catch turns into false. Any status other than
        /// Running, such as StartPending, also yields false.
        /// </summary>
        private static bool CheckWinServiceIsRunning(Session session, string name)
        {
            try
            {
                var service = new ServiceController(name);
                session.Log("Service: " + name + " - Status: " + service.Status);
                return service.Status == ServiceControllerStatus.Running;
            }
            catch (Exception wsError)
            {
                session.Log("The service " + name + " not running: " + wsError.Message);
                return false;
            }
        }

        private static ActionResult ReturnFailureMessage(Session session)
        {
            // Combines the Error message type with the error icon and shows a fixed text before
            // Failure is returned.
            session.Message(InstallMessage.Error | (InstallMessage)MessageIcon.Error, new Record { FormatString = "Bad installation, rolling back." });
            return ActionResult.Failure;
        }        
    }
}
