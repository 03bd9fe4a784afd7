using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace LimitedUserSetup.Win32
{
    /// <summary>
    /// The advapi32 and userenv functions that log the limited user on and create and load its profile.
    /// </summary>
    public static class NativeOperations
    {
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out SafeAccessTokenHandle phToken);

        /// <summary>
        /// Returns an HRESULT; the profile's path is written into pszProfilePath.
        /// </summary>
        [DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int CreateProfile(string pszUserSid, string pszUserName,
            [Out] StringBuilder pszProfilePath, uint cchProfilePath);

        [DllImport("userenv.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LoadUserProfile(IntPtr hToken, ref ProfileInfo lpProfileInfo);
    }
}
