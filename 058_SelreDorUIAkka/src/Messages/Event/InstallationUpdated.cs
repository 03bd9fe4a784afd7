/*
 * Event describing one update of a package installation: the full constructor builds a PackageItem
 * from name and version, keeps status and message, and derives three completion flags from the
 * status.
 */
using SelreDor.UI.Akka.ValueObject;

namespace SelreDor.UI.Akka.Messages.Event
{
    public record InstallationUpdated
    {
        /// <summary>
        /// Leaves every property at its default (null references, false flags, the enum's zero
        /// value) until set through the public setters.
        /// </summary>
        public InstallationUpdated() { }
        public InstallationUpdated(string name, string version, PackageInstallation.Operation status, string message)
        {
            Package = new PackageItem(name, version);
            Message = message;
            Status = status;
            // Both error statuses and FINISH_SUCCESS count as finished, and any other status
            // leaves all three flags false; for example FINISH_ERROR_METADATA gives Finished and
            // FinishedWithError true and FinishedWithSuccess false.
            Finished = Status is PackageInstallation.Operation.FINISH_ERROR or
                PackageInstallation.Operation.FINISH_SUCCESS or 
                PackageInstallation.Operation.FINISH_ERROR_METADATA;
            FinishedWithError = Status is PackageInstallation.Operation.FINISH_ERROR or 
                PackageInstallation.Operation.FINISH_ERROR_METADATA;
            FinishedWithSuccess = Status is PackageInstallation.Operation.FINISH_SUCCESS;
        }
        /// <summary>
        /// Setters are public, so changing Status later does not recompute the flags.
        /// </summary>
        public PackageItem Package { get; set; }
        public PackageInstallation.Operation Status { get; set; }
        public string Message { get; set; }
        public bool Finished { get; set; }
        public bool FinishedWithError { get; set; }
        public bool FinishedWithSuccess { get; set; }
    }
}
