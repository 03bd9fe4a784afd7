/*
 * Verifies a file's Authenticode signature through a P/Invoke call to WinVerifyTrust.
 * VerifyEmbeddedSignature copies the path to unmanaged memory and marshals a WINTRUST_FILE_INFO
 * that points at it. It hands a WINTRUST_DATA referencing that block to the verify action, then
 * calls again with the close action to release the provider state. Both unmanaged blocks are freed
 * in finally, even when a call throws.
 */
using System;
using System.Runtime.InteropServices;

namespace ApplianceFinder.SignatureCheck
{
    /// <summary>
    /// The WinVerifyTrust results the finder tells apart; any other value is a failure too.
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0,
        // TRUST_E_BAD_DIGEST
        SignatureOrFileCorrupt = 0x80096010
    }

    /// <summary>
    /// Checks a file's embedded Authenticode signature with WinVerifyTrust (wintrust.dll, Windows
    /// only): no UI, no revocation check.
    /// </summary>
    internal static class WinTrust
    {
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_VERIFY = 1;
        private const uint WTD_STATEACTION_CLOSE = 2;

        /// <summary>
        /// Sequential layout keeps the fields in native order. cbStruct holds the marshalled size,
        /// and the pointers left unset stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

        internal static WinVerifyTrustResult VerifyEmbeddedSignature(string fileName)
        {
            IntPtr filePath = Marshal.StringToCoTaskMemUni(fileName);
            IntPtr fileInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf<WINTRUST_FILE_INFO>());
            try
            {
                // fDeleteOld is false because the block was just allocated and holds no earlier
                // structure to free.
                Marshal.StructureToPtr(new WINTRUST_FILE_INFO
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
                    pcwszFilePath = filePath
                }, fileInfo, false);

                var data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = fileInfo,
                    dwStateAction = WTD_STATEACTION_VERIFY
                };
                // Copied to a local because a static readonly field cannot be passed by ref.
                var action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
                // Passing INVALID_HANDLE_VALUE as the window handle means there is no interactive
                // user, which matches the no-UI choice above.
                uint result = WinVerifyTrust(INVALID_HANDLE_VALUE, ref action, ref data);

                // Releases the state data that the verify step kept.
                data.dwStateAction = WTD_STATEACTION_CLOSE;
                // Its return value is ignored. The state is still closed after the verify call
                // whatever that call returned.
                WinVerifyTrust(INVALID_HANDLE_VALUE, ref action, ref data);

                // Codes other than the two named ones cast to unnamed enum values, and only
                // Success means the signature verified.
                return (WinVerifyTrustResult)result;
            }
            finally
            {
                Marshal.FreeCoTaskMem(fileInfo);
                Marshal.FreeCoTaskMem(filePath);
            }
        }
    }
}
