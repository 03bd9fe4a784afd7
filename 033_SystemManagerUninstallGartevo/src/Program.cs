/*
 * Decides whether a legacy appliance needs a video management application removed, and if so
 * removes it with msiexec. Main reads the SMBIOS model and SKU through WMI, checks them against
 * the legacy pairs, then reads the operation mode from the registry. Only in iSCSI mode does it
 * search the Uninstall registry keys for the product code. Every step appends to a list that the
 * finally block writes to a log file, whether the run finishes, returns early or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;

namespace SystemManager.UninstallGartevo
{
	public class Program
	{
		public struct Property
		{
			public const string MODEL = "SystemProductName";
			public const string SKU = "SystemSKU";
		}

		public struct Search
		{
			public const string SCOPE = @"\\.\ROOT\WMI";
			public const string SYSTEM_INFO = @"SELECT * FROM MS_SystemInformation Where InstanceName=""ROOT\\mssmbios\\0000_0""";
		}

        private const string ISCSI = "iSCSI";

        private const string SYSTEM_MANAGEMENT_PATH = "SOFTWARE\\Ixdalin Sicherheitssysteme GmbH\\System Management Service";

		private const string OPERATION_MODE_KEY = "DIPOperationMode";

		private const string GARTEVO_DISPLAY_NAME = "Ixdalin Video Management System";

		/// <summary>
		/// Each pair is matched exactly as model (Item1) and SKU (Item2). Both values must match
		/// one pair.
		/// </summary>
		private static readonly Tuple<string, string>[] LEGACY_DIPS = { new Tuple<string, string>("IXDALIN CCTV APP AIO7", "DIP-728S"), new Tuple<string, string>("IXDALIN CCTV APP AIO5", "DIP-524W") };

		static void Main(string[] args)
		{
            var s = new List<string>();
            try
            {
                // If WMI yields no instance, this is empty. A property that is present but null
                // gives null, and that never equals a pair, so the machine counts as non-legacy.
                var model = GetWMIClassProperty(Property.MODEL);
                var sku = GetWMIClassProperty(Property.SKU);

                if (!LEGACY_DIPS.Any((x) => x.Item1.Equals(model) && x.Item2.Equals(sku)))
                {
                    s.Add("Info: DIP isn't legacy. No need to uninstall GARTEVO");
                    return;
                }

                s.Add("Identifing Operation Mode");
                var regMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var dataRegistry = regMachine.OpenSubKey(SYSTEM_MANAGEMENT_PATH);
                string operationMode = string.Empty;

                if (dataRegistry == null)
                {
                    return;
                }

                operationMode = dataRegistry.GetValue(OPERATION_MODE_KEY, string.Empty).ToString();
                s.Add("Operation mode is " + operationMode);
                // The comparison is ordinal and case-sensitive, so "ISCSI" would not match.
                if (string.IsNullOrEmpty(operationMode) || !operationMode.Equals(ISCSI))
                {
                    return;
                }

                string guid = GetApplicationGuid();

                if (string.IsNullOrWhiteSpace(guid))
                {
                    return;
                }

                // With a product code such as {ABC}, this gives "/X{ABC} /qr /norestart NOREBOOT=1
                // NOCHECKINGPENDINGRESTART=1". /X uninstalls, and /qr uses reduced UI.
                string installArguments = "/X" + guid + " /qr" + " /norestart" + " NOREBOOT=1" + " NOCHECKINGPENDINGRESTART=1";
                s.Add("Info: Uninstall string " + installArguments);

                UninstallGartevo(installArguments);
            }
            catch (Exception ex)
            {
                // GetBaseException keeps only the innermost message.
                s.Add("Error: " + ex.GetBaseException().Message);
            }
            finally
			{
				var d = DateTime.Now.ToString("yyyyMMddhhmmss");
                // The first command-line argument, if any, is put into the log name.
                var f = args.Any() ? $"DIVAR_IP_System_Manager_{args.First()}_{d}_SystemManager.UninstallGartevo.log" : $"DIVAR_IP_System_Manager_{d}_SystemManager.UninstallGartevo.log";
                // Writing only happens here, so a failure here is not logged.
                File.WriteAllLines(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", f), s);
			}
		}

		private static string GetWMIClassProperty(string propertyName)
		{
			var r = string.Empty;
			var searcher = new ManagementObjectSearcher(Search.SCOPE, Search.SYSTEM_INFO);
			// If several instances are returned, the last one's value wins. Errors are written to
			// the console, not to Main's log.
			foreach (ManagementObject result in searcher.Get())
			{
				try
				{
					r = result[propertyName]?.ToString();
				}
				catch (Exception e)
				{
					Console.WriteLine($"Error: getting property {propertyName} on MS_SystemInformation raised an exception: {e}");
				}
			}

			return r;
		}

		private static void UninstallGartevo(string arguments)
		{
			var process = new Process
			{
				StartInfo =
				{
					FileName = "msiexec.exe",
					Arguments = arguments
				}
			};
			process.Start();
			// Blocks until msiexec exits. Its exit code is not checked.
			process.WaitForExit();
		}

		private static string GetApplicationGuid()
		{
			// Both the native and 32-bit Uninstall trees are searched, in this order.
			string[] registryKeyRoots = new string[] {  "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
														"SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"};
			var regBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

			foreach (var registryKeyRoot in registryKeyRoots)
			{
				var uninstallKey = regBaseKey.OpenSubKey(registryKeyRoot);
				if (uninstallKey != null)
				{
					var appKeys = uninstallKey.GetSubKeyNames().Select(x => uninstallKey.OpenSubKey(x));

					foreach (var appKey in appKeys)
					{
						var displayName = appKey.GetValue("DisplayName") as string;
						// The match is a case-sensitive substring test, so the first key found
						// whose display name contains the text is used.
						if (displayName != null && displayName.Contains(GARTEVO_DISPLAY_NAME)) {
							// The key path's tail from the first '{' becomes the product code, for
							// example "...\Uninstall\{ABC}" gives "{ABC}". If there is no '{',
							// IndexOf returns -1 and Substring throws, which Main's catch logs.
							var data = appKey.Name.Substring(appKey.Name.IndexOf('{'));
							appKey.Close();
							uninstallKey.Close();
							regBaseKey.Close();
							return data;
						}
						appKey.Close();
					}
					uninstallKey.Close();
				}
			}
			// A null result makes Main return without uninstalling.
			return null;
		}
	}
}
