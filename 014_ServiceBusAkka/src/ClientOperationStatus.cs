using Ixdalin.Foundation;

namespace ServiceBus.Akka
{
    /// <summary>
    /// The possible return-statuses of a package-installation
    /// </summary>
    public class ClientOperationStatus : EnumerationWithDescription
    {
        /// <summary>
        /// Private so the statuses are only the static instances below, with values 0 to 6. UNKNOWN
        /// takes 0, and every value from FINISHED_SUCCESS (3) upward names a finished operation,
        /// with 4 to 6 naming the kinds of failure. Names come from nameof, so renaming a field
        /// also changes its name string.
        /// </summary>
        private ClientOperationStatus(int value, string name, string description) : base(value, name, description)
        {}

        /// <summary>
        /// There dosn't seem to be a status
        /// </summary>
        public static readonly ClientOperationStatus UNKNOWN = new ClientOperationStatus(0, nameof(UNKNOWN), "Unknown Status");
        /// <summary>
        /// The operation has been started.
        /// </summary>
        public static readonly ClientOperationStatus STARTED = new ClientOperationStatus(1, nameof(STARTED), "Confirmation that the request is received.");
        /// <summary>
        /// The given package(s) are currently being installed.
        /// </summary>
        public static readonly ClientOperationStatus INSTALLING = new ClientOperationStatus(2, nameof(INSTALLING), $"Software is being installed.");
        /// <summary>
        /// The given packages were installed successfully.
        /// </summary>
        public static readonly ClientOperationStatus FINISHED_SUCCESS = new ClientOperationStatus(3, nameof(FINISHED_SUCCESS), "Operation is completed successfully.");
        /// <summary>
        /// An operation error occured during installation.
        /// </summary>
        public static readonly ClientOperationStatus FINISHED_ERROR = new ClientOperationStatus(4, nameof(FINISHED_ERROR), "Operation failed (installtion error).");
        /// <summary>
        /// The given package(s) have already been at least the versions given.
        /// </summary>
        public static readonly ClientOperationStatus FINISHED_ERROR_ALREADYUPDATED = new ClientOperationStatus(5, nameof(FINISHED_ERROR_ALREADYUPDATED), "Operation failed (already updated).");
        /// <summary>
        /// One or more of the packages' metadata is missing or invalid.
        /// </summary>
        public static readonly ClientOperationStatus FINISHED_ERROR_METADATA = new ClientOperationStatus(6, nameof(FINISHED_ERROR_METADATA), "Operation failed (matadata missing or invalid).");
    }
}
