/*
 * Windows Installer custom action that fails setup when a System Manager install is already
 * registered. It scans every path in UNINSTALL_KEYS for a subkey whose DisplayName contains "DIVAR
 * IP System Manager". The first such entry with a DisplayVersion not containing "2.5.0" shows an
 * error dialog and returns Failure. Entries with that version or no version are let through.
 * WindowHandleWrapper adapts a raw window handle to the IWin32Window interface that WinForms APIs
 * expect.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using static SystemManager.Requirements.CA.Constants.System.Keys;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SystemManager.Requirements.CA
{
    public class WindowHandleWrapper : System.Windows.Forms.IWin32Window
    {
        private IntPtr _hwnd;

        public WindowHandleWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
    public class CheckSystemManagerInstalledCA
    {
        [CustomAction]
        public static ActionResult CheckSystemManagerInstalled(Session session)
        {

            foreach (var uninstallKeyPath in UNINSTALL_KEYS)
            {
                // On a 64-bit OS the 64-bit view is used so native entries are seen; otherwise the
                // default view applies.
                var uninstallKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default).OpenSubKey(uninstallKeyPath);
                // A path that does not exist in this view is skipped rather than treated as an
                // error.
                if (uninstallKey == null)
                {
                    continue;
                }
                foreach (var subKey in uninstallKey.GetSubKeyNames().Select(x => uninstallKey.OpenSubKey(x)))
                {
                    // OpenSubKey returns null for a subkey that cannot be found, so such names are
                    // passed over.
                    if (subKey != null)
                    {

                        var displayName = subKey?.GetValue("DisplayName") as string;
                        if (displayName != null && displayName.Contains("DIVAR IP System Manager"))
                        {
                            string version = subKey?.GetValue("DisplayVersion") as string;
                            if (version != null  && !version.Contains("2.5.0"))
                            {
                                session.Message((InstallMessage)((int)InstallMessage.Error | (int)MessageBoxIcon.Error), new Record
                                {
                                    FormatString = "System Manager is already installed in this machine."
                                });
                                session.Log("Error: System Manager is already installed in this machine");
                                session.Log(displayName);
                                session.Log("DIVAR IP System Manager");
                                session.Log(subKey.ToString());
                                subKey.Close();
                                uninstallKey.Close();
                                return ActionResult.Failure;
                            }
                        }
                        subKey?.Close();
                    }
                }
                uninstallKey.Close();
            }
            // Reached only when no registered entry blocked setup.
            session.Log("Success: System Manager is not installed in this machine");
            return ActionResult.Success;
        }
    }
}
