using System;
using SelreDor.UI.Akka.Contracts;
using SelreDor.UI.Akka.Features.SoftwarePackages.DTOs;

namespace SelreDor.UI.Akka.Features.Installation.Messages.Events
{
    /// <summary>
    /// Contains installation updates
    /// </summary>
    public sealed record InstallationUpdated()
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public InstallationUpdated(string name, string version, string? displayName, Operation status, double progress,
            string? subComponentDisplayName, TimeSpan timeout, Guid correlationId) : this()
        {
            Package = new PackageItem(name, version);
            SoftwareDisplayName = displayName;
            // Finished turns true only for FINISH_SUCCESS or the four FINISH_ failure states;
            // INSTALLING, DOWNLOADING and any other status read as still running.
            Status = status;
            Progress = progress;
            SubComponentDisplayName = subComponentDisplayName;
            Timeout = timeout;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public InstallationUpdated(string name, string version, string? displayName, Operation status, double progress,
                TimeSpan timeout, Guid correlationId)
            : this()
        {
            // SubComponentDisplayName stays null here.
            Package = new PackageItem(name, version);
            SoftwareDisplayName = displayName;
            Status = status;
            Progress = progress;
            Timeout = timeout;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public InstallationUpdated(string name, string version, Operation status, double progress,
            TimeSpan timeout, Guid correlationId) : this()
        {
            // This overload leaves both display names null.
            Package = new PackageItem(name, version);
            Status = status;
            Progress = progress;
            Timeout = timeout;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public InstallationUpdated(string name, string version, string? displayName, double progress,
            string? subComponentDisplayName, TimeSpan timeout, Guid correlationId) : this()
        {
            // Status is fixed to INSTALLING; this overload differs from the first only by lacking
            // an Operation argument.
            Package = new PackageItem(name, version);
            SoftwareDisplayName = displayName;
            SubComponentDisplayName = subComponentDisplayName;
            Status = Operation.INSTALLING;
            Progress = progress;
            Timeout = timeout;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public InstallationUpdated(string name, string version, string? displayName, double progress,
            string? subComponentDisplayName, DownloadDetails downloadDetails, TimeSpan timeout, Guid correlationId) : this()
        {
            // Only this overload sets DownloadDetails, and it fixes the status to DOWNLOADING;
            // every other overload leaves DownloadDetails null.
            Package = new PackageItem(name, version);
            SoftwareDisplayName = displayName;
            SubComponentDisplayName = subComponentDisplayName;
            // Example: after finished sub-components of 100 and 200 units, with 50 of a 200-unit
            // one done, the details read (200, 50, 350).
            DownloadDetails = downloadDetails;
            Status = Operation.DOWNLOADING;
            Progress = progress;
            Timeout = timeout;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Determines the individual requestor/worker.
        /// </summary>
        public Guid CorrelationId { get; init; }

        /// <summary>
        /// Represents the installed software package
        /// </summary>
        public PackageItem? Package { get; init; }

        /// <summary>
        /// Contains the display name of the software package.
        /// </summary>
        public string? SoftwareDisplayName { get; init; }

        /// <summary>
        /// Current status of the installation.
        /// </summary>
        public Operation Status { get; init; }

        /// <summary>
        /// Contains the display name of the software package's sub-component which
        /// is currently downloading/installing..
        /// </summary>
        public string? SubComponentDisplayName { get; init; }

        /// <summary>
        /// Contains details about the download progress..
        /// </summary>
        public DownloadDetails? DownloadDetails { get; init; }

        /// <summary>
        /// Current progress of the installation.
        /// </summary>
        public double Progress { get; init; }

        /// <summary>
        /// Timeout until the next signal has to be received, otherwise the installation is treated as failed.
        /// </summary>
        public TimeSpan Timeout { get; init; }

        /// <summary>
        /// Returns if the installation is finished (success or failure).
        /// </summary>
        public bool Finished => FinishedWithError || FinishedWithSuccess;

        /// <summary>
        /// Returns if the installation is finished with error.
        /// </summary>
        public bool FinishedWithError => Status is Operation.FINISH_DOWNLOAD_FAILED
            or Operation.FINISH_ERROR or Operation.FINISH_ERROR_METADATA or Operation.FINISH_ERROR_TIMEOUT_METADATA;

        /// <summary>
        /// Returns if the installation is finished with success.
        /// </summary>
        public bool FinishedWithSuccess => Status == Operation.FINISH_SUCCESS;
    }
}
