/*
 * Lists the outcomes reported for an installation command. Each outcome carries a number, a name,
 * a success flag and a human-readable description held by EnumerationWithDescription. The values
 * numbered 1 to 4 cover starting, updating metadata, installing and finishing, and they are the
 * only ones whose Success flag is true. All the others are rejections or failures grouped by
 * stage: checks on the command, metadata download and extraction, an already current installation,
 * and the installation itself.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka;

public class InstallationStatus : EnumerationWithDescription {
    /// <summary>
    /// Success is true for steps still in progress as well as for completion, so START,
    /// UPDATE_METADATA and INSTALLING all report true before any work is done.
    /// </summary>
    public static readonly InstallationStatus START = new InstallationStatus(1, "START", true, "Command received and start processing.");
    public static readonly InstallationStatus UPDATE_METADATA = new InstallationStatus(2, "UPDATE_METADATA", true, "Downloading, processing and synchronization metadata.");
    public static readonly InstallationStatus INSTALLING = new InstallationStatus(3, "INSTALLING", true, "Installation in Progress.");
    public static readonly InstallationStatus FINISHED_SUCCESS = new InstallationStatus(4, "FINISHED_SUCCESS", true, "Command is completed successfully.");

    /// <summary>
    /// These describe the command being refused or found malformed, rather than a step failing
    /// partway through a run.
    /// </summary>
    public static readonly InstallationStatus BUSY = new InstallationStatus(5, "BUSY", false, "Command received rejected because I'm processing another command.");
    public static readonly InstallationStatus COMMAND_ERROR = new InstallationStatus(6, "COMMAND_ERROR", false, "Error on command received. Please check the followings fields: name, url and timeout (min value: 2 minutes - 00:02:00 / max value: 24 days - 24:00:00:00)).");
    public static readonly InstallationStatus COMMAND_NOT_SUPPORTED = new InstallationStatus(6, "COMMAND_ERROR", false, "Command received is not supported.");
    public static readonly InstallationStatus OPERATION_NOT_ALLOWED = new InstallationStatus(19, "OPERATION_NOT_ALLOWED", false, "Command received is not allowed.");

    /// <summary>
    /// Metadata failures are split by phase: the zip file lookup, the download (unknown error,
    /// connection, timeout), extraction and content, missing metadata, and synchronization. A
    /// general metadata error, valued 15, closes the group.
    /// </summary>
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_FILE = new InstallationStatus(7, "UPDATE_METADATA_ERROR_FILE", false, "Error on metadata URL, no zip file found.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN = new InstallationStatus(8, "UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN", false, "Unknown error downloading metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION = new InstallationStatus(9, "UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION", false, "Error trying to begin download metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT = new InstallationStatus(10, "UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT", false, "Downloading metadata timeout expired.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION = new InstallationStatus(11, "UPDATE_METADATA_ERROR_EXTRACTION", false, "Error decompressing metadata (protected/corrupted/unknown).");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION_CONTENT = new InstallationStatus(12, "UPDATE_METADATA_ERROR_EXTRACTION_CONTENT", false, "Metadata content corrupted.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA = new InstallationStatus(13, "UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA", false, "Metadata missing.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_SYNC = new InstallationStatus(14, "UPDATE_METADATA_ERROR_SYNC", false, "Error during synchronization of metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_UNKNOWN = new InstallationStatus(15, "UPDATE_METADATA_ERROR_UNKNOWN", false, "Error downloading/processing/synchronization of metadata.");

    /// <summary>
    /// Flagged false even though nothing failed, so a caller that only tests Success treats an
    /// up-to-date system as unsuccessful.
    /// </summary>
    public static readonly InstallationStatus ALREADY_UPDATED = new InstallationStatus(16, "ALREADY_UPDATED", false, "Latest version already installed.");

    public static readonly InstallationStatus INSTALLATION_ERROR_METADATA_FILE = new InstallationStatus(17, "INSTALLATION_ERROR_METADATA_FILE", false, "Error on metadata file.");
    public static readonly InstallationStatus INSTALLATION_ERROR = new InstallationStatus(18, "INSTALLATION_ERROR", false, "Error on installation of the component (Package Not Found/Corrupted/Protected) or (Installation Fails/Timeout).");

    public static readonly InstallationStatus UNKNOWN = new InstallationStatus(19, "UNKNOWN", false, "Unknown Error");

    /// <summary>
    /// Only the private constructor sets this. Instances built through the public parameterless
    /// constructor keep false.
    /// </summary>
    public bool Success { get; }

    public InstallationStatus() : base() { }

    private InstallationStatus(int value, string name, bool success, string description) : base(value, name, description) 
        => Success = success.ThrowIfNull(nameof(success));
}
