/*
 * Decides whether an MSI installation may continue on this machine. ValidateDevice first honours a
 * bypass property, then reads the model and SKU from the SMBIOS data that WMI exposes and requires
 * an exact match with an entry in Constants.ACCEPTED_DIPS. Next it reads the Winlogon shell from
 * the 64-bit registry view and refuses to continue when that shell is explorer.exe. Each refusal
 * shows an error message through the session, logs it and returns Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ApplianceFinder.Requirements.CA
{
    public struct Constants
    {
        /// <summary>
        /// Disjointed DIPs that this app supports.
        /// </summary>
        public static readonly DIP DIP_73 = new DIP("DIP 73", "IXDALIN CCTV APP AIO7", "DIP-73XS");

        /// <summary>
        /// ValidateDevice accepts a machine only if it matches an entry in this list, so a DIP
        /// instance left out of it never passes.
        /// </summary>
        public static readonly List<DIP> ACCEPTED_DIPS = new List<DIP>
        {
            DIP_73,
        };

        public struct System
        {
            public struct Property
            {
                /// <summary>
                /// Reference: https://support.microsoft.com/en-us/help/4023698/mdm-bridge-wmi-provider-for-enterprise-device-management
                /// </summary>
                public const string MODEL = "SystemProductName";
                public const string SKU = "SystemSKU";
            }

            public struct Registry
            {
                public const string SHELL_PATH = @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon";
                public const string SHELL_VALUE = @"Shell";
            }

            public struct Search
            {
                public const string SCOPE = @"\\.\ROOT\WMI";
                /// <summary>
                /// The InstanceName filter narrows the query to one SMBIOS instance. Each backslash
                /// is doubled once for C# and once for WQL escaping.
                /// </summary>
                public const string SYSTEM_INFO = "SELECT * FROM MS_SystemInformation Where InstanceName=\"ROOT\\\\mssmbios\\\\0000_0\"";
            }
        }
    }

    /// <summary>
    /// Disjointed DIPs that this app supports.
    /// </summary>
    public class DIP
    {
        public DIP(string id, string model, string sku)
        {
            ID = id;
            Model = model;
            SKU = sku;
        }

        public string ID { get; }

        public string Model { get; }

        public string SKU { get; }

        /// <summary>
        /// Both comparisons use case-sensitive ordinal string.Equals, so a lowercase SKU would not
        /// match. A null model or SKU yields false.
        /// </summary>
        public bool IsMe(string model, string sku)
        {
            return Model.Equals(model) && SKU.Equals(sku);
        }
    }

    public class CustomActions
    {
        /// <summary>
        /// Win32 MB_ICONERROR flag combined with the message type.
        /// </summary>
        private const int MessageBoxIconError = 0x00000010;

        [CustomAction]
        public static ActionResult ValidateDevice(Session session)
        {
            int ignore;
            // Only a value that parses to exactly 1 skips the checks. An unset property reads as
            // empty text, fails to parse, and validation runs.
            if (int.TryParse($"{session["IGNOREDIPRESTRICTIONS"]}", out ignore) && ignore == 1)
            {
                session.Log("Warning: DIP restrictions are ignored.");
                return ActionResult.Success;
            }

            session.Log("Validating WMI");
            string model = GetWMIClassProperty(Constants.System.Property.MODEL, session);
            string sku = GetWMIClassProperty(Constants.System.Property.SKU, session);

            session.Log($"Follow DIP installation preconditions found: model: {model},SKU: {sku}");

            bool device = Constants.ACCEPTED_DIPS.Any((DIP dip) => dip.IsMe(model, sku));

            if (!device)
            {
                // OR-ing the icon flag into the Error message type shows the message box with an
                // error icon.
                session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIconError,
                    new Record
                    {
                        FormatString = $"DIP model is not allow to run this installer."
                    });
                session.Log($"Error: DIP model is not allow to run this installer.");
                return ActionResult.Failure;
            }

            string regKeyShellValue;
            // Registry64 reads the native 64-bit hive even from a 32-bit process, which avoids
            // WOW64 redirection.
            using (RegistryKey winlogon = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                                                     .OpenSubKey(Constants.System.Registry.SHELL_PATH))
            {
                regKeyShellValue = winlogon?.GetValue(Constants.System.Registry.SHELL_VALUE) as string;
            }
            session.Log(regKeyShellValue);
            // The comparison is exact and case-sensitive, so only the literal "explorer.exe"
            // blocks installation.
            if (regKeyShellValue.Equals("explorer.exe"))
            {
                session.Message(InstallMessage.Error | (InstallMessage)MessageBoxIconError,
                    new Record
                    {
                        FormatString = $"DIP status is not allow to run this installer."
                    });
                session.Log($"Error: DIP status is not allow to run this installer.");
                return ActionResult.Failure;
            }

            session.Log($"Success: DIP precondition are met.");
            return ActionResult.Success;
        }

        private static string GetWMIClassProperty(string propertyName, Session session)
        {
            string result = string.Empty;

            // If the query returns no objects, the method returns the empty string. If it returns
            // several, the last one's value wins.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(Constants.System.Search.SCOPE, Constants.System.Search.SYSTEM_INFO);
            foreach (ManagementObject wmi in searcher.Get())
            {
                try
                {
                    // A missing property sets result to null rather than empty. An exception is
                    // only logged and keeps the earlier value.
                    result = wmi[propertyName]?.ToString();
                }
                catch (Exception e)
                {
                    session.Log($"Error: getting property {propertyName} on MS_SystemInformation raised an exception: {e}");
                }
            }

            return result;
        }
    }
}
