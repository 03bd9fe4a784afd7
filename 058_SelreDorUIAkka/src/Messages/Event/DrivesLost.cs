/*
 * Event record carrying a sequence of drive infos that were lost, stored as passed.
 */
using System.Collections.Generic;
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record DrivesLost
    {
        public DrivesLost(IEnumerable<IDriveInfo> drives)
        {
            Drives = drives;
        }

        public IEnumerable<IDriveInfo> Drives { get; }
    }
}
