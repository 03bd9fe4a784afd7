/*
 * Defines the fixed set of installation outcomes and converts metadata-processing and SelreDor
 * command results into them. Each outcome is a shared static instance with a numeric value, a
 * name, a description and a Success flag. The two explicit casts match on the incoming status
 * Name. Any name they do not list falls back to an unknown-error entry.
 */
using InstallationDomain.Akka.Features.Metadata;
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Installation;

/// <summary>
/// Success is true only for the five progress and completion entries, START through
/// FINISHED_SUCCESS. Every rejection and error entry carries false, so callers can tell progress
/// from failure without comparing names.
/// </summary>
public class InstallationStatus : EnumerationWithDescription
{
    /// <summary>
    /// Values do not follow declaration order. DOWNLOADING_BINARIES sits between PROCESS_METADATA
    /// (2) and INSTALLING (3) but carries 22, so sorting by value does not follow the installation
    /// steps.
    /// </summary>
    public static readonly InstallationStatus START = new(1, nameof(START), true, "Command received and start processing.");
    public static readonly InstallationStatus PROCESS_METADATA = new(2, nameof(PROCESS_METADATA), true, "Downloading, processing and synchronization metadata.");
    public static readonly InstallationStatus DOWNLOADING_BINARIES = new(22, nameof(DOWNLOADING_BINARIES), true, "Downloading binaries.");
    public static readonly InstallationStatus INSTALLING = new(3, nameof(INSTALLING), true, "Installation in Progress.");
    public static readonly InstallationStatus FINISHED_SUCCESS = new(4, nameof(FINISHED_SUCCESS), true, "Command is completed successfully.");
    public static readonly InstallationStatus BUSY = new(5, nameof(BUSY), false, "Command received rejected because I'm processing another command.");
    public static readonly InstallationStatus COMMAND_ERROR = new(6, nameof(COMMAND_ERROR), false, "Error on command received. Please check the followings fields: name, url and timeout (min value: 2 minutes - 00:02:00 / max value: 24 days - 24:00:00:00)).");
    public static readonly InstallationStatus COMMAND_NOT_SUPPORTED = new(6, nameof(COMMAND_ERROR), false, "Command received is not supported.");
    public static readonly InstallationStatus OPERATION_NOT_ALLOWED = new(19, nameof(OPERATION_NOT_ALLOWED), false, "Command received is not allowed.");

    /// <summary>
    /// The entries from here to UPDATE_METADATA_ERROR_TIMEOUT are the targets of the
    /// MetadataProcessedStatus cast below.
    /// </summary>
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_FILE = new(7, nameof(UPDATE_METADATA_ERROR_FILE), false, "Error on metadata URL, no zip file found.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN = new(8, nameof(UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN), false, "Unknown error downloading metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION = new(9, nameof(UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION), false, "Error trying to begin download metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT = new(10, nameof(UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT), false, "Downloading metadata timeout expired.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION = new(11, nameof(UPDATE_METADATA_ERROR_EXTRACTION), false, "Error decompressing metadata (protected/corrupted/unknown).");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION_CONTENT = new(12, nameof(UPDATE_METADATA_ERROR_EXTRACTION_CONTENT), false, "Metadata content corrupted.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA = new(13, nameof(UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA), false, "Metadata missing.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_SYNC = new(14, nameof(UPDATE_METADATA_ERROR_SYNC), false, "Error during synchronization of metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_UNKNOWN = new(15, nameof(UPDATE_METADATA_ERROR_UNKNOWN), false, "Error downloading/processing/synchronization of metadata.");
    public static readonly InstallationStatus UPDATE_METADATA_ERROR_TIMEOUT = new(20, nameof(UPDATE_METADATA_ERROR_TIMEOUT), false, "Timeout in processing of metadata.");

    /// <summary>
    /// ALREADY_UPDATED, INSTALLATION_ERROR_METADATA_FILE and UNKNOWN are the targets of the
    /// SelreDorCommandStatus cast. Neither cast produces INSTALLATION_ERROR.
    /// </summary>
    public static readonly InstallationStatus ALREADY_UPDATED = new(16, nameof(ALREADY_UPDATED), false, "Latest version already installed.");
    public static readonly InstallationStatus INSTALLATION_ERROR_METADATA_FILE = new(17, nameof(INSTALLATION_ERROR_METADATA_FILE), false, "Error on metadata file.");
    public static readonly InstallationStatus INSTALLATION_ERROR = new(18, nameof(INSTALLATION_ERROR), false, "Error on installation of the component (Package Not Found/Corrupted/Protected) or (Installation Fails/Timeout).");
    public static readonly InstallationStatus UNKNOWN = new(19, nameof(UNKNOWN), false, "Unknown Error");

    public static readonly InstallationStatus BINARIES_DOWNLOAD_ERROR = new(21, nameof(BINARIES_DOWNLOAD_ERROR), false, "Error during binaries downloading");
    public static readonly InstallationStatus BINARIES_HASH_ERROR = new(23, nameof(BINARIES_HASH_ERROR), false, "Binaries hash are invalid.");

    /// <summary>
    /// Leaves Success at its default of false. Every named instance above goes through the private
    /// constructor instead.
    /// </summary>
    public InstallationStatus() { }

    /// <summary>
    /// Private, so outside code cannot build a described status of its own. The value, name and
    /// description are handed to the base type.
    /// </summary>
    InstallationStatus(int value, string name, bool success, string description)
        : base(value, name, description)
    {
        Success = success.ThrowIfNull(nameof(success));
    }

    public bool Success { get; }

    /// <summary>
    /// Matches on the incoming Name, not its value. For example, a status named SYNC_FAILURE yields
    /// UPDATE_METADATA_ERROR_SYNC (value 14). Any name not listed falls through to
    /// UPDATE_METADATA_ERROR_UNKNOWN (value 15).
    /// </summary>
    public static explicit operator InstallationStatus(MetadataProcessedStatus status)
    {
        var installStatus = status.Name switch
        {
            nameof(MetadataProcessedStatus.NO_COMPRESSED_FILE) => UPDATE_METADATA_ERROR_FILE,
            nameof(MetadataProcessedStatus.DOWNLOAD_CONNECTION_FAILURE) => UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION,
            nameof(MetadataProcessedStatus.DOWNLOAD_TIMEOUT_FAILURE) => UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT,
            nameof(MetadataProcessedStatus.DOWNLOAD_FAILURE) => UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN,
            nameof(MetadataProcessedStatus.EXTRACTION_PROTECTED_CORRUPTED_FAILURE) => UPDATE_METADATA_ERROR_EXTRACTION,
            nameof(MetadataProcessedStatus.EXTRACTION_CONTENT_CORRUPTED_FAILURE) => UPDATE_METADATA_ERROR_EXTRACTION_CONTENT,
            nameof(MetadataProcessedStatus.EXTRACTION_MISSING_METADATA_FAILURE) =>
                UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA,
            nameof(MetadataProcessedStatus.SYNC_FAILURE) => UPDATE_METADATA_ERROR_SYNC,
            nameof(MetadataProcessedStatus.TIMEOUT) => UPDATE_METADATA_ERROR_TIMEOUT,
            _ => UPDATE_METADATA_ERROR_UNKNOWN
        };

        return installStatus;
    }

    /// <summary>
    /// Only METADATA_INVALID and ALREADY_INSTALLED have their own mapping. Every other command
    /// status, VALID included, converts to UNKNOWN (value 19).
    /// </summary>
    public static explicit operator InstallationStatus(SelreDorCommandStatus status)
    {
        var installStatus = status.Name switch
        {
            nameof(SelreDorCommandStatus.METADATA_INVALID) => INSTALLATION_ERROR_METADATA_FILE,
            nameof(SelreDorCommandStatus.ALREADY_INSTALLED) => ALREADY_UPDATED,
            _ => UNKNOWN
        };

        return installStatus;
    }
}
