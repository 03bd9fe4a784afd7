/*
 * Windows Installer custom action that lets setup continue only on non-legacy hardware or when a
 * new enough video management system is registered. The checks run in order and return at the
 * first pass. First, an IGNOREBVMSVERSION property of 1 skips everything. Next, a WMI model and
 * SKU that match no LEGACY_DIPS entry pass. Then a LegacyDIP registry value of "0" passes. Last,
 * any uninstall entry whose DisplayName contains the product name and whose DisplayVersion reaches
 * Constants.Gartevo.MIN_VERSION passes. Otherwise an error dialog is shown and the action returns
 * Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using static SystemManager.Requirements.CA.Constants.System.Keys;
using SystemManager.Utils;
using System.Linq;
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace SystemManager.Requirements.CA
{
    /// <summary>
    /// Blocks setup on legacy models unless the video management software at or above
    /// Constants.Gartevo.MIN_VERSION is registered; every other model passes.
    /// </summary>
    public class CheckGartevoVersionCA
    {
        [CustomAction]
        public static ActionResult CheckGartevoVersion(Session session)
        {
            // TryParse fails on a missing or non-numeric property, so only the exact value 1
            // bypasses; "2" or "" continues to the checks.
            if (Int32.TryParse(session["IGNOREBVMSVERSION"], out int value) && value == 1)
            {
                session.Log("Warning: Gartevo check version is ignored.");
                return ActionResult.Success;
            }
            string model = HelperSystem.GetWMIClassProperty(session, "SystemProductName");
            string sku = HelperSystem.GetWMIClassProperty(session, "SystemSKU");
            session.Log("Follow DIP info found: model :" + model + ",SKU: " + sku);

            //check legacy DIP
            if (!ConstantsUtils.LEGACY_DIPS.Any(dip => dip.IsMe(model, sku)))
            {
                session.Log("Info: DIP isn't legacy. No need to check gartevo version");
                return ActionResult.Success;
            }
            // The 64-bit view is forced so the vendor key and uninstall entries are read from the
            // 64-bit hive, not a redirected 32-bit one.
            var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // When this key is absent the LegacyDIP shortcut is skipped and the uninstall scan
            // decides.
            var key = localKey.OpenSubKey("SOFTWARE\\Ixdalin Sicherheitssysteme GmbH\\System Management Service", true);
            if (key != null)
            {
                session.Log("Lets check if SelreDor was already here");
                string legacyDIPValue = key.GetValue("LegacyDIP", string.Empty).ToString();
                session.Log("Info: Legacy DIP founded " + legacyDIPValue + ".");
                // Only the exact string "0" passes here; a missing value reads as empty and, like
                // "1", falls through to the version scan.
                if (legacyDIPValue.Equals("0"))
                {
                    return ActionResult.Success;
                }
            }
            foreach (var uninstallKeyPath in UNINSTALL_KEYS)
            {
                var uninstallKey = localKey.OpenSubKey(uninstallKeyPath);
                if (uninstallKey != null)
                {
                    foreach (var subKey in uninstallKey.GetSubKeyNames().Select(x => uninstallKey.OpenSubKey(x)))
                    {
                        var displayName = subKey.GetValue("DisplayName") as string;
                        if (displayName != null && displayName.Contains("Ixdalin Video Management System"))
                        {
                            if (Version.Parse(subKey.GetValue("DisplayVersion")?.ToString() ?? "0.0.0.0") >= Constants.Gartevo.MIN_VERSION)
                            {
                                subKey.Close();
                                uninstallKey.Close();
                                localKey.Close();
                                session.Log(string.Format("Success: Gartevo minimum version ({0}) is installed in this machine",
                                    Constants.Gartevo.MIN_VERSION));
                                return ActionResult.Success;
                            }
                        }
                        subKey.Close();
                    }
                    uninstallKey.Close();
                }
            }
            localKey.Close();
            // OR-ing MessageBoxIcon.Error into the Error message type gives the installer dialog
            // an error icon.
            session.Message((InstallMessage)((int)InstallMessage.Error | (int)MessageBoxIcon.Error), new Record
            {
                FormatString = String.Format("{0} minimum version ({1}) is not installed in this machine.", "Ixdalin Video Management System", Constants.Gartevo.MIN_VERSION.ToString())
            });
            session.Log(String.Format("Error: Gartevo minimum version ({0}) is not installed in this machine.",
                Constants.Gartevo.MIN_VERSION));
            // Returning Failure makes the installer stop the installation.
            return ActionResult.Failure;
        }
    }

}
