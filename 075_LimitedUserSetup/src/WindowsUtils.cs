using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace LimitedUserSetup
{
    /// <summary>
    /// Machine-wide steps: the desktop program's installation check, the global registry settings, the power plan
    /// and the version keys.
    /// </summary>
    public class WindowsUtils
    {
        private const string VERSION_PATH = @"SOFTWARE\Ixdalin\DivarIP\LimitedUserSetup";

        /// <summary>
        /// Subkeys of HKEY_LOCAL_MACHINE with the values written there, as in WindowsAccountUtils: the kiosk logon
        /// goes straight into its shell, and Winlogon restarts the shell when it ends.
        /// </summary>
        private static readonly Dictionary<string, List<Tuple<string, RegistryValueKind, string>>> m_globalRegistrySettings =
            new Dictionary<string, List<Tuple<string, RegistryValueKind, string>>>()
            {
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("EnableFirstLogonAnimation",      RegistryValueKind.DWord, "00000000"),
                    }
                },
                {
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("AutoRestartShell",               RegistryValueKind.DWord, "00000001"),
                    }
                }
            };

        /// <summary>
        /// Throws when the desktop program is not at the given path.
        /// </summary>
        public static void CheckGARTEVODesktopInstallation(string gartevoDesktopPath)
        {
            if (!File.Exists(gartevoDesktopPath))
            {
                Logger.Instance.WriteLog("GartevoDesktop is not installed: " + gartevoDesktopPath + " not found.");
                throw new FileNotFoundException("GartevoDesktop is not installed.", gartevoDesktopPath);
            }
            Logger.Instance.WriteLog("GartevoDesktop found: " + gartevoDesktopPath);
        }

        public static void ApplyGlobalRegistrySettings()
        {
            foreach (var globalSetting in m_globalRegistrySettings)
            {
                Logger.Instance.WriteLog("Try create subkey " + globalSetting.Key);
                using (var registryKey = Registry.LocalMachine.CreateSubKey(globalSetting.Key))
                {
                    foreach (var instr in globalSetting.Value)
                    {
                        registryKey.SetValue(instr.Item1, instr.Item3, instr.Item2);
                    }
                }
            }

            Logger.Instance.WriteLog("Global registry settings applied.");
        }

        /// <summary>
        /// The screen stays on and the machine does not sleep while on mains power.
        /// </summary>
        public static void ChangePowerPlanSettings()
        {
            foreach (var setting in new[] { "monitor-timeout-ac 0", "standby-timeout-ac 0" })
            {
                var startInfo = new ProcessStartInfo("powercfg.exe", "/change " + setting)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                Program.ExecuteCommand(startInfo, new List<int> { 0 });
            }
        }

        /// <summary>
        /// Records the version of this setup that last ran.
        /// </summary>
        public static void UpdateRegistryKeysToInstalledVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            using (var versionKey = Registry.LocalMachine.CreateSubKey(VERSION_PATH))
            {
                versionKey.SetValue("Version", version, RegistryValueKind.String);
            }
            Logger.Instance.WriteLog("Registry version keys updated to " + version);
        }
    }
}
