/*
 * Translates an installation status into the coarser operation state used by the UI.
 */
using Ixdalin.SelreDor.SDK;
using SelreDor.UI.Akka.Contracts;

namespace SelreDor.UI.Akka.SDK
{
    public static class OperationExtensions
    {
        public static Operation ConvertToOperationStatus(this InstallationStatus status)
        {
            // Several statuses collapse into one: Undefined and Pending become None, and Enqueued
            // and Running become InProgress. Any value outside the listed cases, such as an
            // integer cast to InstallationStatus, yields Unknown instead of throwing.
            return status switch
            {
                InstallationStatus.Undefined      => Operation.None,
                InstallationStatus.Pending        => Operation.None,
                InstallationStatus.Downloading    => Operation.Downloading,
                InstallationStatus.Downloaded     => Operation.Downloaded,
                InstallationStatus.Installed      => Operation.Installed,
                InstallationStatus.Enqueued       => Operation.InProgress,
                InstallationStatus.Running        => Operation.InProgress,
                InstallationStatus.Failed         => Operation.Faulted,
                InstallationStatus.Cancelled      => Operation.Cancelled,
                InstallationStatus.RebootRequired => Operation.Reboot,
                _                                 => Operation.Unknown,
            };
        }
    }
}
