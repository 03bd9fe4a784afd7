/*
 * Lists removable, network or fixed drives as file-system abstraction IDriveInfo instances.
 */
using System.Collections.Generic;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Features.DrivesScanning.Services.Contract
{
    public interface IDrivesService
    {
        IEnumerable<IDriveInfo> GetRemovableDrives();
        IEnumerable<IDriveInfo> GetNetworkDrives();
        IEnumerable<IDriveInfo> GetFixedDrives();
    }
}
