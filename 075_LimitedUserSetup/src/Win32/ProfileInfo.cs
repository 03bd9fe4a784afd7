using System;
using System.Runtime.InteropServices;

namespace LimitedUserSetup.Win32
{
    /// <summary>
    /// PROFILEINFO of userenv.h; dwSize must hold the marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ProfileInfo
    {
        public int dwSize;
        public int dwFlags;
        public string lpUserName;
        public string lpProfilePath;
        public string lpDefaultPath;
        public string lpServerName;
        public string lpPolicyPath;
        public IntPtr hProfile;
    }
}
