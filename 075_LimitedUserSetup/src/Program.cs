/*
 * Main runs a one-shot setup of the limited account around a desktop executable path. That path
 * comes from an optional single argument, or else from the built-in default. On first run, global
 * registry settings are applied and the account is created; when the account's root folder already
 * exists, the account only gets a freshly generated password. Both branches then enable the
 * account and run the remaining WindowsUserAccounts and WindowsUtils steps in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace LimitedUserSetup
{
    public class Program
    {
        private static string GARTEVO_DESKTOP_PATH = @"C:\Program Files\Ixdalin\GartevoDesktop\GartevoDesktop.exe";

        /// <summary>
        /// Starts a process and returns its redirected stdout lines, or else its exit code as a
        /// single string (empty if it has not exited). An empty expectedExitCodes list accepts any exit code.
        /// </summary>
        public static string[] ExecuteCommand(ProcessStartInfo startInfo, List<int> expectedExitCodes, bool waitForExit = true, bool log = true)
        {
            if (log)
                Logger.Instance.WriteLog($"Start Process {startInfo.WorkingDirectory}\\{startInfo.FileName} {startInfo.Arguments}");

            var process = new Process() { StartInfo = startInfo };
            process.Start();

            List<string> output = new List<string>();
            if (startInfo.RedirectStandardOutput)
            {
                // Standard output is drained before WaitForExit, so a child that fills the pipe
                // buffer can't stall while the parent waits on it.
                while (!process.StandardOutput.EndOfStream)
                {
                    output.Add(process.StandardOutput.ReadLine());
                }
            }

            if (waitForExit)
            {
                process.WaitForExit();

                // With expected codes {0, 1}, an exit code of 2 throws here, before the finish
                // line is logged.
                if (expectedExitCodes.Count > 0 && !expectedExitCodes.Contains(process.ExitCode))
                    throw new Exception($"ERROR: Process returned not the excepted exit code. returned: {process.ExitCode} expected code: {string.Join(", ", expectedExitCodes)}");

                // This line is written whether or not log was set; only the start line honours
                // that flag.
                Logger.Instance.WriteLog($"Finish Process: {process.ExitCode}");
            }

            if (startInfo.RedirectStandardOutput)
            {
                return output.ToArray();
            }

            return new string[] { process.HasExited ? process.ExitCode.ToString() : string.Empty };
        }

        public static void Main(string[] args)
        {
            // A single argument with another prefix or a malformed value throws here, ending the
            // program before any setting is changed.
            var argumentGartevoDesktopPath = CommandLineParser.Parse<string>(args, Constants.CommadLineArgument.BVMSDESKTOPPATH);
            if (!string.IsNullOrWhiteSpace(argumentGartevoDesktopPath))
            {
                GARTEVO_DESKTOP_PATH = argumentGartevoDesktopPath;
            }
            WindowsUtils.CheckGARTEVODesktopInstallation(GARTEVO_DESKTOP_PATH);

            // The root folder's existence marks an account that has already been set up;
            // CreateUserAccount checks the same folder to skip profile creation.
            if (!Directory.Exists(WindowsUserAccounts.LimitedUserRootFolder))
            {
                WindowsUtils.ApplyGlobalRegistrySettings();
                WindowsUserAccounts.CreateLimitedUser();
            }
            else
            {
                WindowsUserAccounts.LimitedUserPassword = WindowsUserAccounts.GeneratePassword(32);
                WindowsAccountUtils.SetPasswordOfUser(WindowsUserAccounts.LimitedUserName, WindowsUserAccounts.LimitedUserPassword);
            }

            WindowsAccountUtils.ActivateUser(WindowsUserAccounts.LimitedUserName);
            WindowsUserAccounts.SetGARTEVODesktopToShellForLimited(GARTEVO_DESKTOP_PATH);
            WindowsUserAccounts.EnableLimitedUserAutoLogon();
            WindowsUtils.ChangePowerPlanSettings();
            WindowsUtils.UpdateRegistryKeysToInstalledVersion();
        }
    } // end class Program      
} // end namespace LimitedUserSetup
