/*
 * Collects hardware facts about the local Windows machine. Fixed drives that are ready are read
 * through DriveInfo and keyed by name, with their size in whole GiB. The machine profile combines
 * the host name with WMI queries on the BIOS, SMBIOS system information, processor, physical
 * memory and computer system. All sizes use integer division by 1073741824, so fractions are
 * dropped.
 */
using Ixdalin.WindowsPlatform.Akka.DTO;
using Ixdalin.WindowsPlatform.Akka.Services.Contract;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using Akka.Util.Internal;

namespace Ixdalin.WindowsPlatform.Akka.Services;

public partial class WindowsHardwareInfoService : IHardwareInfoService
{
    public IDictionary<string, HardwareDriveDetails> GetHardDriveInfos()
    {
        // Where is lazy, so the filter, including IsReady, runs again each time the results are
        // enumerated below.
        var drives = DriveInfo.GetDrives().Where(drive => drive.DriveType.Equals(DriveType.Fixed) && drive.IsReady);

        // When no drive is both fixed and ready, the method returns a shared, read-only empty
        // dictionary rather than a new mutable one.
        if (!drives.Any())
            return ImmutableDictionary<string, HardwareDriveDetails>.Empty;


        IDictionary<string, HardwareDriveDetails> hardDriveInfos = new Dictionary<string, HardwareDriveDetails>();

        drives.ForEach(drive =>
        {
            // This division by 2^30 truncates: a drive of 500107862016 bytes gives 465, not 466.
            var sizeInGb = drive.TotalSize / 1073741824;
            hardDriveInfos.Add(drive.Name, new HardwareDriveDetails(drive.Name, sizeInGb, drive.VolumeLabel));
        });

        return hardDriveInfos;
    }

    [SupportedOSPlatform("Windows")]
    public HardwareDetails GetHardwareInfo()
    {
        var hostName = Environment.MachineName;

        var serial = GetKeyValueString(new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Bios"),
            "SerialNumber");

        var sku = GetKeyValueString(
            new ManagementObjectSearcher("\\\\.\\ROOT\\WMI",
                "SELECT * FROM MS_SystemInformation Where InstanceName=\"ROOT\\\\mssmbios\\\\0000_0\""), "SystemSKU");

        // Without a scope argument, the searcher uses the default WMI namespace.
        var processor = GetKeyValueString(new ManagementObjectSearcher("SELECT * from Win32_Processor"), "Name");
        var ram = GetRam();

        // One searcher serves both the Model and the Manufacturer lookups.
        var computerSystemScanner =
            new ManagementObjectSearcher("\\\\.\\ROOT\\CIMV2", "SELECT * FROM Win32_ComputerSystem");
        var model = GetKeyValueString(computerSystemScanner, "Model");
        var manufacturer = GetKeyValueString(computerSystemScanner, "Manufacturer");

        return new HardwareDetails(model, sku, manufacturer, hostName, serial, processor, ram);
    }

    [SupportedOSPlatform("Windows")]
    static string GetRam()
    {
        // The Capacity of every module that converts is summed. Zero means no module gave a
        // value, and that yields null.
        ulong capacity = 0;
        foreach (var managementBaseObject in new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory").Get())
        {
            try
            {
                // Convert.ToUInt64 turns a null Capacity into 0. A value it cannot convert throws,
                // is written to the console and leaves the sum unchanged.
                capacity += Convert.ToUInt64(managementBaseObject.Properties["Capacity"].Value);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        if (capacity.Equals(0UL))
            return null;

        // Two 8589934592-byte modules sum to 17179869184, which divides to "16 GB"; any remainder
        // below a GiB is dropped.
        return $"{capacity / 1073741824} GB";
    }
}
