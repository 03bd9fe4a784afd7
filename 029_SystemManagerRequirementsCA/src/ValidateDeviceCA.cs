/*
 * A Windows Installer custom action reads the machine's model and SKU through HelperSystem and
 * writes to the 64-bit HKLM registry whether they match a SUPER_MICRO_DIPS entry. On such
 * machines, if INSTALLSUPERDOCTOR is 1 and UI_LEVEL is 4, it shows a modal dialog, and Cancel ends
 * the install with UserExit. Unless IGNOREDIPRESTRICTIONS is 1, the model must then match an
 * ACCEPTED_DIPS entry, or the action shows an error and fails.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SystemManager.Utils;
using Microsoft.Win32;

namespace SystemManager.Requirements.CA
{
    public class ValidateDeviceCA
    {
        [CustomAction]
        public static ActionResult ValidateDevice(Session session)
        {
            var model = HelperSystem.GetWMIClassProperty(session, "SystemProductName");
            var sku = HelperSystem.GetWMIClassProperty(session, "SystemSKU");

            string installSDStr = session["INSTALLSUPERDOCTOR"];
            string uiLevel = session["UI_LEVEL"];


            bool isSuperMicroDip = true;
            // Opens the key writable, creating it if it is absent, in the 64-bit view regardless
            // of the host process's bitness.
            RegistryKey masterKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey("SOFTWARE\\Ixdalin Sicherheitssysteme GmbH\\System Management Service", true);
            if (!ConstantsUtils.SUPER_MICRO_DIPS.Any((DIP dip) => dip.IsMe(model, sku)))
            {
                session.Log("This model isn't a super micro dip");
                masterKey.SetValue("IsSuperMicroDip", "0");
                isSuperMicroDip = false;
            }
            else
            {
                masterKey.SetValue("IsSuperMicroDip", "1");
            }

            session.Log("installSD: " + installSDStr);
            session.Log("uiLevel: " + uiLevel);

            // All conditions must hold; a missing or non-numeric property fails TryParse, so for
            // example UI_LEVEL "5" shows no dialog.
            if (isSuperMicroDip &&
                Int32.TryParse(installSDStr, out int installSDInt) && installSDInt == 1 &&
                Int32.TryParse(uiLevel, out int uiLevelInt) && uiLevelInt == 4)
            {
                var messageDialog = new FrmSuperDoctorDialog();
                messageDialog.BringToFront();
                messageDialog.TopMost = true;
                messageDialog.Focus();

                Process msiexecProcess = Process.GetProcessesByName("msiexec").FirstOrDefault(p => p.MainWindowTitle.Contains(Constants.SystemManager.NAME));
                // The dialog is owned by the msiexec window so it stays over the installer UI; if
                // none is found, it is shown unowned.
                DialogResult result = msiexecProcess != null ? messageDialog.ShowDialog(new WindowHandleWrapper(msiexecProcess.MainWindowHandle)) : messageDialog.ShowDialog();

                if (result == DialogResult.Cancel)
                {
                    return ActionResult.UserExit;
                }
            }

            // The IsSuperMicroDip flag is already written by here; this bypass skips only the
            // ACCEPTED_DIPS check.
            if (Int32.TryParse(session["IGNOREDIPRESTRICTIONS"], out int ignoreRestrictioncs) && ignoreRestrictioncs == 1)
            {
                session.Log("Warning: DIP restrictions are ignored.");
                return ActionResult.Success;
            }

            session.Log("Validating WMI");
            session.Log("Follow DIP info found: model :" + model + ",SKU: " + sku);

            if (!ConstantsUtils.ACCEPTED_DIPS.Any((DIP dip) => dip.IsMe(model, sku)))
            {
                session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIcon.Error, new Record()
                {
                    FormatString = "DIP model is not allow to run this installer."
                });
                session.Log("Error: DIP model is not allow to run this installer.");
                return ActionResult.Failure;
            }
            session.Log("Success: DIP precondition are met.");

            return ActionResult.Success;
        }
    }
}
