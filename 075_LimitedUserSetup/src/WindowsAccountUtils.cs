/*
 * Manages a local Windows account through three routes.
 * System.DirectoryServices.AccountManagement, on the machine context, enables the account or sets
 * its password. HKEY_USERS receives a fixed table of Explorer and policy values under the
 * account's SID. Native calls log the account on, then create and load its profile.
 * CreateUserAccount chains TryUserLogon and TryCreateAndLoadUserProfile, keeping the logon token
 * alive in a using block while its raw handle is in use, and it turns every failure into log
 * entries instead of an exception.
 */
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using LimitedUserSetup.Win32;

namespace LimitedUserSetup
{
    public class WindowsAccountUtils
    {
        /// <summary>
        /// Logon type and provider passed to LogonUser in TryUserLogon: an interactive logon
        /// through the default logon provider.
        /// </summary>
        private const int LOGON32_LOGON_INTERACTIVE = 2;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Restriction table used by RestrictUser. Each dictionary key is a subkey path relative to
        /// one user's registry root, and each tuple is (value name, value kind, data). Every entry
        /// is a DWord whose data is held as a string; RegistryKey.SetValue converts it by decimal
        /// parsing, so "00000004" is stored as 4 and "255" as 255, and the leading zeros carry no
        /// meaning. The same value name can appear under different keys, as Start_SearchFiles does.
        /// </summary>
        private static readonly Dictionary<string, List<Tuple<string, RegistryValueKind, string>>> m_userRestrictionRegistrySettings =
            new Dictionary<string, List<Tuple<string, RegistryValueKind, string>>>()
            {
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("Start_SearchFiles",               RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("ServerAdminUI",                    RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Hidden",                           RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("ShowCompColor",                    RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("HideFileExt",                      RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("DontPrettyPath",                   RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("ShowInfoTip",                      RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("HideIcons",                        RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("MapNetDrvBtn",                     RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("WebView",                          RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Filter",                           RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("SuperHidden",                      RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("SeparateProcess",                  RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("AutoCheckSelect",                  RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("IconsOnly",                        RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("ShowTypeOverlay",                  RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("ListviewAlphaSelect",              RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("ListviewShadow",                   RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarAnimations",                RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("StartMenuInit",                    RegistryValueKind.DWord, "00000004"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowMyPics",                 RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowMyMusic",                RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowMyGames",                RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowRecentDocs",             RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowNetPlaces",              RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowNetConn",                RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowSetProgramAccessAndDefaults", RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_AdminToolsRoot",             RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowRun",                    RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("Start_ShowSearch",                 RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("StartMenuAdminTools",              RegistryValueKind.DWord, "00000000"),
                    }
                },
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Policies\ActiveDesktop",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("Start_SearchFiles",               RegistryValueKind.DWord, "00000000"),
                    }
                },
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("NoDriveTypeAutoRun",              RegistryValueKind.DWord, "255"),
                        new Tuple<string, RegistryValueKind,string>("NoThemesTab",                     RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("ForceStartMenuLogOff",            RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("Intellimenus",                    RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSMBalloonTip",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoChangeStartMenu",               RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoClose",                         RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoCommonGroups",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoFavoritesMenu",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoFind",                          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuMFUprogramsList",      RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuMyGames",              RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSMHelp",                        RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoInstrumentation",               RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuMorePrograms",         RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoNetworkConnections",            RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuPinnedList",           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoRecentDocsHistory",             RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoRecentDocsMenu",                RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoRun",                           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSMConfigurePrograms",           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSMMyDocs",                      RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuMyMusic",              RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuNetworkPlaces",        RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSMMyPictures",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSearchCommInStartMenu",         RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSearchComputerLinkInStartMenu", RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSetFolders",                    RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoStartMenuSubFolders",           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoSimpleStartMenu",               RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoToolbarsOnTaskbar",             RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarNoDragToolbar",            RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarNoRedock",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarNoThumbnail",              RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoControlPanel",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoDrives",                        RegistryValueKind.DWord, "00000007"),
                        new Tuple<string, RegistryValueKind,string>("NoInternetIcon",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoNetHood",                       RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("DisablePersonalDirChange",        RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoPropertiesMyComputer",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoPropertiesRecycleBin",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoPropertiesMyDocuments",         RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoDesktopCleanupWizard",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoWindowsUpdate",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("StartMenuLogOff",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoUserFolderInStartMenu",         RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoUserNameInStartMenu",           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarLockAll",                  RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("TaskbarNoResize",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("HideSCAHealth",                   RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("RestrictWelcomeCenter",           RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoManageMyComputerVerb",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoViewContextMenu",               RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoWinKeys",                       RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("ClassicShell",                    RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoLowDiskSpaceChecks",            RegistryValueKind.DWord, "00000001"),
                    }
                },

                {
                    @"Software\Microsoft\Windows\CurrentVersion\Policies\NonEnum",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("{20D04FE0-3AEA-1069-A2D8-08002B30309D}",    RegistryValueKind.DWord, "00000000"),
                        new Tuple<string, RegistryValueKind,string>("{450D8FBA-AD25-11D0-98A8-0800361B1103}",    RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("{645FF040-5081-101B-9F08-00AA002F954E}",    RegistryValueKind.DWord, "00000001"),
                    }
                },
                // disable UI elements
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Policies\Programs",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("NoProgramsAndFeatures",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("NoProgramsCPL",                  RegistryValueKind.DWord, "00000001"),
                    }
                },
                // disable change pw and taskmgr
                {
                    @"Software\Microsoft\Windows\CurrentVersion\Policies\System",
                    new List<Tuple<string, RegistryValueKind, string>>()
                    {
                        new Tuple<string, RegistryValueKind,string>("DisableTaskMgr",                 RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("DisableChangePassword",          RegistryValueKind.DWord, "00000001"),
                        new Tuple<string, RegistryValueKind,string>("DisableLockWorkstation",         RegistryValueKind.DWord, "00000001")
                    }
                }
            };

        /// <summary>
        /// Enables the local account found by name and saves the change; an unknown name is only
        /// logged, so the caller carries on without an error.
        /// </summary>
        public static void ActivateUser(string userName)
        {
            // The machine context addresses the local accounts of this computer rather than a
            // domain.
            PrincipalContext pc = new PrincipalContext(ContextType.Machine);

            // FindByIdentity returns null when no account matches, which the else branch handles,
            // and it throws if more than one principal matches.
            var user = UserPrincipal.FindByIdentity(pc, IdentityType.Name, userName);
            if (user != null)
            {
                user.Enabled = true;
                // Setting Enabled changes only the in-memory principal; Save writes it back to the
                // account store.
                user.Save();
            }
            else
                Logger.Instance.WriteLog($"User: {userName} not found");
        }

        /// <summary>
        /// Sets the password of a local account found by name and saves it; Main uses it for an
        /// existing account with a freshly generated password, and an unknown name is only logged.
        /// </summary>
        public static void SetPasswordOfUser(string userName, string password)
        {
            PrincipalContext machineContext = new PrincipalContext(ContextType.Machine);

            var user = UserPrincipal.FindByIdentity(machineContext, IdentityType.Name, userName);
            if (user != null)
            {
                // SetPassword throws PasswordException when the password does not meet the
                // machine's policy, and nothing here catches it, so it reaches Main.
                user.SetPassword(password);
                user.Save();
            }
            else
                Logger.Instance.WriteLog($"{userName} not found");
        }


        /// <summary>
        /// Writes every entry of the restriction table beneath HKEY_USERS\&lt;SID of user&gt;,
        /// creating keys as needed. HKEY_USERS holds loaded hives by SID, so these values land in
        /// the account's own settings when its hive is loaded there, as LoadUserProfile does in
        /// TryCreateAndLoadUserProfile.
        /// </summary>
        public static void RestrictUser(UserPrincipal user)
        {
            foreach (var userRestrictionSetting in m_userRestrictionRegistrySettings)
            {
                // Example: a SID of S-1-5-21-…-1001 with the Policies\System entry gives
                // "S-1-5-21-…-1001\Software\Microsoft\Windows\CurrentVersion\Policies\System".
                string path = user.Sid?.ToString() + @"\" + userRestrictionSetting.Key;

                Logger.Instance.WriteLog("Try create subkey " + path);
                // CreateSubKey opens the key if it exists, or else creates it along with any
                // missing parents, and returns it writable; an exception here falls outside the
                // try below and stops the remaining keys.
                var registryKey = Registry.Users.CreateSubKey(path);

                foreach (var instr in userRestrictionSetting.Value)
                {
                    // Each value gets its own try, so one failing value is logged as a warning
                    // while the rest of that key's values are still written.
                    try
                    {
                        // Item1 is the value name, Item3 the string data and Item2 the kind,
                        // matching the order of SetValue(name, value, kind).
                        registryKey.SetValue(instr.Item1, instr.Item3, instr.Item2);
                    }
                    catch (Exception)
                    {
                        Logger.Instance.WriteLog("WARNING Set registry value failed: Key:" + instr.Item1 + " Value: " + instr.Item3);
                    }
                }
            }

            // Reached once every key has been opened, even when some values were only logged as
            // warnings.
            Logger.Instance.WriteLog("End of user restriction procedure.");
        }

        /// <summary>
        /// Creates the user profile of the given account by logging on as that user once and loading the profile.
        /// </summary>
        public static void CreateUserAccount(string userName, string password)
        {
            // The limited user's root folder serves as the marker that the profile exists; Main
            // tests the same folder to choose between creating the account and renewing its
            // password.
            if (Directory.Exists(WindowsUserAccounts.LimitedUserRootFolder))
            {
                Logger.Instance.WriteLog("User is already initialized!");
                return;
            }

            try
            {
                Logger.Instance.WriteLog("Try first limited user login.");
                // A failed logon throws Win32Exception from TryUserLogon, which lands in the catch
                // below and skips the profile steps.
                var handle = TryUserLogon(userName, password);
                Logger.Instance.WriteLog("Logon was successful.");

                // The using block disposes the token only after TryCreateAndLoadUserProfile
                // returns, because that method works on the raw handle taken from it; the early
                // return inside the block still closes the token.
                using (handle)
                {
                    var createdAndLoaded = TryCreateAndLoadUserProfile(userName, handle);
                    if (!createdAndLoaded)
                    {
                        // A false result means a native step failed and has already logged its own
                        // error code; this line records only the overall outcome.
                        Logger.Instance.WriteLog("User account wasn't created.");
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from logon or profile creation ends here as log entries and a
                // normal return, so the log is the only record of whether the account was created.
                Logger.Instance.WriteLog("User account wasn't created.");
                Logger.Instance.WriteLog(e);
                return;
            }

            // Reached only after both the logon and the profile load have succeeded.
            WindowsUserAccounts.WriteCurrentIdentityToLog();
            Logger.Instance.WriteLog("User account created. User: " + userName);
        }

        // Winbase: LogonUser Function
        // https://msdn.microsoft.com/en-us/library/windows/desktop/aa378184.aspx
        private static SafeAccessTokenHandle TryUserLogon(string userName, string password)
        {
            // On success, logOnTokenHandle owns the new token, and disposing it is left to the
            // caller.
            if (!NativeOperations.LogonUser(userName, null, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out var logOnTokenHandle))
            {
                // GetLastWin32Error is read straight after the failed call, before the logging
                // below can run other code that would overwrite the last error.
                var errorCode = Marshal.GetLastWin32Error();

                Logger.Instance.WriteLog($"LogonUser failed with error code : {errorCode}");
                // The Win32Exception carries this code and its system message to the catch in
                // CreateUserAccount.
                throw new Win32Exception(errorCode);
            }

            return logOnTokenHandle;
        }

        /// <summary>
        /// Creates the profile of the logged-on account and then loads it, returning false after
        /// logging the error code if either native step fails. logOnTokenHandle must stay
        /// undisposed for the whole call, since only its raw value is used.
        /// </summary>
        private static bool TryCreateAndLoadUserProfile(string userName, SafeAccessTokenHandle logOnTokenHandle)
        {
            // DangerousGetHandle returns the raw token without taking a reference, so its validity
            // rests on the caller's using block.
            var handle = logOnTokenHandle.DangerousGetHandle();

            // The identity supplies the SID for CreateProfile and is disposed at the end of this
            // block, while the logon token itself stays with the caller.
            using (var wi = new WindowsIdentity(handle))
            {
                // wi.Owner is the SID of the token's owner; its string form is what CreateProfile
                // receives as the account SID.
                Logger.Instance.WriteLog("New user identity name: " + wi.Name + ", sid: " + wi.Owner.Value);

                // Create a StringBuilder to receive the profile path.
                StringBuilder sb = new StringBuilder(260);
                // The builder's capacity of 260 characters is passed as the buffer size, telling
                // CreateProfile how many characters it may write for the profile path.
                uint cchPath = Convert.ToUInt32(sb.Capacity);

                // Create user profile.
                int spError = NativeOperations.CreateProfile(wi.Owner.Value, userName, sb, cchPath);

                // Any non-zero result counts as failure, and then the profile is not loaded.
                if (spError != 0)
                {
                    // If CreateProfile fails, report the error number.
                    Logger.Instance.WriteLog($"CreateProfile returned error: {spError}");

                    return false;
                }
                var profile = new ProfileInfo
                {
                    lpUserName = WindowsUserAccounts.LimitedUserName
                };
                // LoadUserProfile needs dwSize set to the structure's unmanaged size; it is filled
                // in after the initializer because Marshal.SizeOf is taken from the instance.
                profile.dwSize = Marshal.SizeOf(profile);

                // Load user profile
                if (!NativeOperations.LoadUserProfile(handle, ref profile))
                {
                    // LoadUserProfile reports failure through the last Win32 error, whereas
                    // CreateProfile returns its code directly.
                    Logger.Instance.WriteLog($"LoadProfile returned error: {Marshal.GetLastWin32Error()}");
                    return false;
                }
            }

            // True only when the profile was both created and loaded.
            return true;
        }
    }
}
