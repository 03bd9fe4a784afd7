using System;
using System.Management;
using System.Runtime.Versioning;

namespace Ixdalin.WindowsPlatform.Akka.Services;

public partial class WindowsHardwareInfoService
{
    /// <summary>
    /// The first object of the query that holds a value for the key gives it as text; null when none does.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    private static string GetKeyValueString(ManagementObjectSearcher searcher, string key)
    {
        foreach (ManagementBaseObject managementBaseObject in searcher.Get())
        {
            try
            {
                var value = managementBaseObject.Properties[key].Value?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        return null;
    }
}
