using Microsoft.Win32;
using System;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;

namespace LimitedUserSetup
{
    /// <summary>
    /// The limited user that logs on into the desktop program: its name and password, its profile folder, its
    /// creation, its shell and the auto logon into it.
    /// </summary>
    public class WindowsUserAccounts
    {
        private const string WINLOGON_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
        private const string PROFILE_LIST_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
        private const string PASSWORD_CHARACTERS = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789!#$%&*+-?@_";

        public const string LimitedUserName = "LimitedUser";

        /// <summary>
        /// A new random password for each run; a rerun sets it on the existing account.
        /// </summary>
        public static string LimitedUserPassword = GeneratePassword(32);

        /// <summary>
        /// The user's profile folder: its name under the machine's profiles directory (%SystemDrive%\Users).
        /// </summary>
        public static string LimitedUserRootFolder =>
            Path.Combine(Registry.GetValue(PROFILE_LIST_KEY, "ProfilesDirectory", null) as string ?? @"C:\Users", LimitedUserName);

        public static string GeneratePassword(int length)
        {
            return RandomNumberGenerator.GetString(PASSWORD_CHARACTERS, length);
        }

        /// <summary>
        /// Creates the local account (or takes the existing one) with the current password, then its profile by a
        /// first logon, and restricts it in its then loaded registry hive.
        /// </summary>
        public static void CreateLimitedUser()
        {
            Logger.Instance.WriteLog("Create limited user " + LimitedUserName);
            PrincipalContext machineContext = new PrincipalContext(ContextType.Machine);

            var user = UserPrincipal.FindByIdentity(machineContext, IdentityType.Name, LimitedUserName)
                ?? new UserPrincipal(machineContext) { Name = LimitedUserName };
            user.SetPassword(LimitedUserPassword);
            user.PasswordNeverExpires = true;
            user.UserCannotChangePassword = true;
            user.Save();

            WindowsAccountUtils.CreateUserAccount(LimitedUserName, LimitedUserPassword);
            WindowsAccountUtils.RestrictUser(user);
        }

        /// <summary>
        /// Sets the desktop program as the shell in the user's own hive. The hive is there only while the user is
        /// logged on or its profile is loaded (on the first run); otherwise the shell set before stays.
        /// </summary>
        public static void SetGARTEVODesktopToShellForLimited(string gartevoDesktopPath)
        {
            try
            {
                using (var hive = OpenLimitedUserHive())
                using (var winlogon = hive.CreateSubKey(WINLOGON_PATH))
                {
                    winlogon.SetValue("Shell", gartevoDesktopPath, RegistryValueKind.String);
                }
                Logger.Instance.WriteLog($"Shell of {LimitedUserName} set to {gartevoDesktopPath}");
            }
            catch (LimitedUserNotLoggedInException e)
            {
                Logger.Instance.WriteLog("WARNING Shell not set: " + e.Message);
            }
        }

        /// <summary>
        /// Winlogon logs the limited user on at start with the password of this run.
        /// </summary>
        public static void EnableLimitedUserAutoLogon()
        {
            using (var winlogon = Registry.LocalMachine.CreateSubKey(WINLOGON_PATH))
            {
                winlogon.SetValue("AutoAdminLogon", "1", RegistryValueKind.String);
                winlogon.SetValue("DefaultUserName", LimitedUserName, RegistryValueKind.String);
                winlogon.SetValue("DefaultPassword", LimitedUserPassword, RegistryValueKind.String);
                winlogon.SetValue("DefaultDomainName", Environment.MachineName, RegistryValueKind.String);
            }
            Logger.Instance.WriteLog("Auto logon enabled for " + LimitedUserName);
        }

        public static void WriteCurrentIdentityToLog()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                Logger.Instance.WriteLog("Current identity name: " + identity.Name + ", sid: " + identity.User?.Value);
            }
        }

        private static RegistryKey OpenLimitedUserHive()
        {
            var user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Name, LimitedUserName);
            var hive = user?.Sid == null ? null : Registry.Users.OpenSubKey(user.Sid.ToString(), true);
            if (hive == null)
            {
                throw new LimitedUserNotLoggedInException($"User {LimitedUserName} is not logged on: its registry hive is not loaded.");
            }
            return hive;
        }
    }
}
