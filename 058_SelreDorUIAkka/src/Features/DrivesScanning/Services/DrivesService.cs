/*
 * Lists drives through an IFileSystem, grouped by drive type. The parameterless constructor uses
 * the real FileSystem, and the other constructor accepts any implementation.
 */
using System.IO;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.DrivesScanning.Services;

public sealed class DrivesService : Services.Contract.IDrivesService
{
    private readonly IFileSystem _fileSystem;
    public DrivesService(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public DrivesService() : this(new FileSystem()) { }

    public IEnumerable<IDriveInfo> GetRemovableDrives()
    {
        // CD-ROM drives are counted as removable as well, so the scanner's removable list includes
        // optical drives.
        return _fileSystem.DriveInfo.GetDrives()
                                    .Where(d => d.DriveType == DriveType.Removable || d.DriveType == DriveType.CDRom);
    }

    public IEnumerable<IDriveInfo> GetNetworkDrives()
    {
        // The whole body is deferred by yield, so GetDrives runs only when the result is
        // enumerated. Each network drive is rebuilt from its name with DriveInfo.New.
        var drives = _fileSystem.DriveInfo.GetDrives()
            .Where(d => d.DriveType == DriveType.Network);

        foreach (var drive in drives)
        {
            yield return _fileSystem.DriveInfo.New(drive.Name);
        }
    }

    public IEnumerable<IDriveInfo> GetFixedDrives()
    {
        return _fileSystem.DriveInfo.GetDrives()
                           .Where(d => d.DriveType == DriveType.Fixed);
    }
}
