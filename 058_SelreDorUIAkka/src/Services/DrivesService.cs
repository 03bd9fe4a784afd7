/*
 * Lists the machine's drives through an IFileSystem abstraction and filters them by drive type.
 * The parameterless constructor uses the real file system, and the other constructor accepts any
 * IFileSystem implementation.
 */
using System.IO.Abstractions;
using SelreDor.UI.Akka.Services.Contract;

namespace SelreDor.UI.Akka.Services;

public class DrivesService : IDrivesService
{
    private readonly IFileSystem fileSystem;

    public DrivesService(IFileSystem fileSystem)
    {
        this.fileSystem = fileSystem;
    }

    public DrivesService()
        : this(new FileSystem())
    {
    }

    public IEnumerable<IDriveInfo> GetRemovableDrives()
    {
        // Optical drives count as removable here, so the result holds both Removable and CDRom
        // drives.
        return fileSystem.DriveInfo.GetDrives().Where(d =>
            d.DriveType == DriveType.Removable ||
            d.DriveType == DriveType.CDRom);
    }

    public IEnumerable<IDriveInfo> GetNetworkDrives()
    {
        foreach (var drive in fileSystem.DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Network))
        {
            // Each network drive is looked up again by its name. Because this method is an
            // iterator, no drives are read until the caller enumerates the result.
            yield return fileSystem.DriveInfo.FromDriveName(drive.Name);
        }
    }

    public IEnumerable<IDriveInfo> GetFixedDrives()
    {
        return fileSystem.DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed);
    }
}
