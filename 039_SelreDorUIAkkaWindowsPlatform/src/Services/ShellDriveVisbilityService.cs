/*
 * Hides and shows drive letters in Windows Explorer by editing a bitmask value in the
 * local-machine registry and then notifying the shell so open views refresh. Each letter maps to
 * one bit, with A as bit 0; hiding sets the letter's bit, showing clears it, and showing all
 * removes the value. Each single-drive change reads the current mask first, so bits already set
 * for other drives are kept.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;
using SelreDor.UI.NetworkFolders.Infrastructure;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace SelreDor.UI.Akka.WindowsPlatform.Services;

/// <summary>
/// Windows Explorers drive visibility service. It uses the registry to read and write the visibility for all drives.
/// </summary>
[SupportedOSPlatform("windows")]
internal sealed class ShellDriveVisbilityService : IDriveVisibilityService
{
    private readonly ILogger _logger;

    #region SHChangeNotify Values
    // Constants for SHChangeNotify
    private const int SHCNE_DRIVEREMOVED = 0x00000080; // A drive has been removed (not safe)
    private const int SHCNE_MEDIAINSERTED = 0x00000020; // A drive has been inserted
    private const uint SHCNF_PATHW = 0x0005; // Path is Unicode
    private const uint SHCNF_PATHA = 0x0001; // Path is ASCII
    private const uint SHCNF_FLUSH = 0x1000; // Flush immediately
    private const int SHCNE_ALLEVENTS = 0x7FFFFFFF; // Represents all events
    #endregion

    #region SHChangeNotify Imports
    [DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
    private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);
    #endregion

    public ShellDriveVisbilityService(ILogger<ShellDriveVisbilityService> logger)
    {
        _logger = logger;
    }

    public Task HideDriveAsync(DriveLetter driveLetter)
    {
        _logger.LogInformation("Hidding drive {DriveLetter} from Windows Explorer", driveLetter.Value);

        var currentDriveMask = GetCurrentDriveMask();

        // Only the first character of the letter is used; for "D" the bit is 1 << 3 = 8.
        int newDriveMask = GetDriveValue(driveLetter.Value.First());

        // With an existing mask of 8 (D hidden), hiding E (bit value 16) writes 24.
        SetDriveMask(currentDriveMask | newDriveMask);

        var buffer = Marshal.StringToHGlobalAuto(driveLetter.Value + ":");

        // The shell is told the path "D:" was removed, then all pending notices are flushed, and
        // only after both calls is the buffer released.
        SHChangeNotify(SHCNE_DRIVEREMOVED, SHCNF_PATHW, buffer, IntPtr.Zero);

        SHChangeNotify(SHCNE_ALLEVENTS, SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);

        Marshal.FreeHGlobal(buffer);

        return Task.CompletedTask;
    }

    public Task ShowDriveAsync(DriveLetter driveLetter)
    {
        _logger.LogInformation("Showing drive {DriveLetter} on Windows Explorer", driveLetter.Value);

        var mask = GetCurrentDriveMask();

        var letterMask = GetDriveValue(driveLetter.Value.First());

        // The letter's bit is cleared: a mask of 24 with D shown becomes 24 & ~8 = 16; a result of
        // 0 deletes the value.
        SetDriveMask(mask & ~letterMask);

        var buffer = Marshal.StringToHGlobalAuto(driveLetter.Value + ":");

        SHChangeNotify(SHCNE_MEDIAINSERTED, SHCNF_PATHA, buffer, IntPtr.Zero);

        Marshal.FreeHGlobal(buffer);

        return Task.CompletedTask;
    }

    public Task ShowAllAsync()
    {
        _logger.LogInformation("Showing all drives on Windows Explorer");

        // Zero makes SetDriveMask delete the value instead of storing 0; no shell notification is
        // sent here.
        SetDriveMask(0);

        return Task.CompletedTask;
    }

    private static int GetCurrentDriveMask()
    {
        using var driveVisibilityKey = Registry.LocalMachine.CreateSubKey(Resource.NETWORK_DRIVES_VISIBILITY_PATH, true);

        // A missing key or value, or a value that is not a DWORD integer, counts as 0, meaning
        // nothing is hidden.
        return (driveVisibilityKey?.GetValue(Resource.NETWORK_DRIVES_VISIBILITY_KEY) as int?) ?? 0;
    }

    private static void SetDriveMask(int mask)
    {
        using var driveVisibilityKey = Registry.LocalMachine.CreateSubKey(Resource.NETWORK_DRIVES_VISIBILITY_PATH);

        // An empty mask removes the value; passing false to DeleteValue avoids an exception when
        // it is already absent.
        if(0.Equals(mask))
        {
            driveVisibilityKey.DeleteValue(Resource.NETWORK_DRIVES_VISIBILITY_KEY, false);
            return;
        }

        driveVisibilityKey.SetValue(Resource.NETWORK_DRIVES_VISIBILITY_KEY, mask, RegistryValueKind.DWord);
    }

    private static int GetDriveValue(char driveLetter)
    {
        // Subtraction binds tighter than the shift and the letter is upper-cased first, so 'd'
        // gives 1 << 3 = 8 and 'Z' gives 1 << 25.
        return 1 << char.ToUpper(driveLetter) - 'A';
    }
}
