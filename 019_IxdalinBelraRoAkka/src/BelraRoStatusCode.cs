/*
 * Defines a fixed catalogue of status codes for firmware and software operations. Each code pairs
 * an integer value, a name taken from nameof and a readable description through the
 * EnumerationWithDescription base. The constructor is private, so the static fields and the
 * S_DOWNLOADING method are the only sources of instances. No two fields share a value, and
 * together they cover 0 to 36 except 34, which belongs to S_DOWNLOADING, so source order and
 * numeric order differ.
 */
using Ixdalin.Foundation;

namespace Ixdalin.BelraRo.Akka;

public class BelraRoStatusCode : EnumerationWithDescription
{
    /// <summary>
    /// Private, so no code outside this class can create new codes; every argument goes unchanged
    /// to the base constructor.
    /// </summary>
    private BelraRoStatusCode(int value, string name, string description)
        : base(value, name, description)
    {
    }

    public static readonly BelraRoStatusCode E_FAILED_DOWNLOAD = new(0, nameof(E_FAILED_DOWNLOAD),
        "Download of fw file failed");

    /// <summary>
    /// The description marks this as an Ixdalin-specific code tied to the camera's list of files it
    /// accepts; E_MISMATCH_UPLOAD_TARGETS points back to it by name.
    /// </summary>
    public static readonly BelraRoStatusCode E_MISSING_DEVICE_UPLOAD_TARGETS_INFO =
        new(1, nameof(E_MISSING_DEVICE_UPLOAD_TARGETS_INFO),
            "Ixdalin specific. The camera tells us what files we are allowed to upload");

    public static readonly BelraRoStatusCode E_WRONG_FILE_HASH = new(2, nameof(E_WRONG_FILE_HASH),
        "A given SUP message hash does not match with the actual computed hash");

    public static readonly BelraRoStatusCode E_WRONG_FILE_SIZE = new(3, nameof(E_WRONG_FILE_SIZE),
        "The given SUP message file size and the actual size do not match");

    public static readonly BelraRoStatusCode E_MISMATCH_UPLOAD_TARGETS = new(4, nameof(E_MISMATCH_UPLOAD_TARGETS),
        "The firmware file is not in the list of the supported targets of the camera. See E_MISSING_DEVICE_UPLOAD_TARGETS_INFO");

    public static readonly BelraRoStatusCode E_INVALID_FILE = new(5, nameof(E_INVALID_FILE),
        "File cannot be read at all. Deleted manually, or the header is broken?");

    public static readonly BelraRoStatusCode E_FAILED_UPLOAD = new(6, nameof(E_FAILED_UPLOAD),
        "Upload to device failed");

    public static readonly BelraRoStatusCode E_WRONG_VERSION_AFTER_UPLOAD = new(7,
        nameof(E_WRONG_VERSION_AFTER_UPLOAD),
        "Device accepted the FW, rebooted and reports another fw than expected/defined in the SUP message");

    public static readonly BelraRoStatusCode E_FAILED_TO_DETERMINE_DEVICE_FW_VERSION = new(8,
        nameof(E_FAILED_TO_DETERMINE_DEVICE_FW_VERSION),
        "It is not possible to retrieve the currently installed FW of a device");

    public static readonly BelraRoStatusCode E_TIMEOUT_WHILE_WAITING_FOR_DEVICE_REBOOT = new(9,
        nameof(E_TIMEOUT_WHILE_WAITING_FOR_DEVICE_REBOOT),
        "Camera does not boot after fw upload");

    public static readonly BelraRoStatusCode E_REJECT_UPLOAD_TASK = new(10, nameof(E_REJECT_UPLOAD_TASK),
        "Most likely DMS is in an overload/unexpected state, thus not possible to queue any tasks for a given device");

    public static readonly BelraRoStatusCode C_USER_REQUESTED_CANCEL = new(11, nameof(C_USER_REQUESTED_CANCEL),
        "A cancel message was send to the DMS");

    /// <summary>
    /// The forced upload mentioned in the description is only text attached to the code; nothing
    /// here reads or applies such a flag.
    /// </summary>
    public static readonly BelraRoStatusCode S_ALREADY_UP_TO_DATE = new(12, nameof(S_ALREADY_UP_TO_DATE),
        "No need to try again. If forced == true => will upload even if is same version");

    public static readonly BelraRoStatusCode S_UPDATED = new(13, nameof(S_UPDATED),
        "All good camera was upgraded to requested version");

    /// <summary>
    /// Unlike the fields, this builds a new instance on every call and carries the progress in the
    /// name and description. Example: S_DOWNLOADING(42) gives value 34, name S_DOWNLOADING_42 and
    /// description Downloading: 42%. Every progress value shares value 34, so the integer alone
    /// does not reveal the percentage, and progress is not range-checked.
    /// </summary>
    public static BelraRoStatusCode S_DOWNLOADING(int progress) =>
        new BelraRoStatusCode(34, $"{nameof(S_DOWNLOADING)}_{progress}", $"Downloading: {progress}%");

    /// <summary>
    /// Value 14 continues the field sequence after S_UPDATED (13); the method above sits between
    /// them only in the source.
    /// </summary>
    public static readonly BelraRoStatusCode E_UNKNOWN = new(14, nameof(E_UNKNOWN),
        "Error unknown");

    /// <summary>
    /// Same wording as E_UNKNOWN, but a separate value (15), so success and failure remain distinct
    /// when the detail is unknown.
    /// </summary>
    public static readonly BelraRoStatusCode S_UNKNOWN = new(15, nameof(S_UNKNOWN),
        "Success unknown");

    /// <summary>
    /// Values 16 to 33 follow a command lifecycle, from start through metadata update, installation
    /// and finish, together with their errors.
    /// </summary>
    public static readonly BelraRoStatusCode S_START = new(16, nameof(S_START),
        "Command received and start processing.");

    public static readonly BelraRoStatusCode S_UPDATE_METADATA = new(17, nameof(S_UPDATE_METADATA),
        "Downloading, processing and synchronization metadata.");

    public static readonly BelraRoStatusCode S_INSTALLING = new(18, nameof(S_INSTALLING),
        "Installation in Progress.");

    public static readonly BelraRoStatusCode S_FINISHED_SUCCESS = new(19, nameof(S_FINISHED_SUCCESS),
        "Command is completed successfully.");

    public static readonly BelraRoStatusCode E_BUSY = new(20, nameof(E_BUSY),
        "Command received rejected because I'm processing another command.");

    /// <summary>
    /// The name, url and timeout limits quoted here appear only in the description; this type does
    /// not check them.
    /// </summary>
    public static readonly BelraRoStatusCode E_COMMAND_ERROR = new(21, nameof(E_COMMAND_ERROR),
        "Error on command received. Please check the followings fields: name, url and timeout (min value: 2 minutes - 00:02:00 / max value: 24 days - 24:00:00:00)).");

    public static readonly BelraRoStatusCode E_OPERATION_NOT_ALLOWED = new(22, nameof(E_OPERATION_NOT_ALLOWED),
        "Command received is not allowed.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_FILE = new(23,
        nameof(E_UPDATE_METADATA_ERROR_FILE),
        "Error on metadata URL, no zip file found.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN = new(24,
        nameof(E_UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN),
        "Unknown error downloading metadata.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION = new(25,
        nameof(E_UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION),
        "Error trying to begin download metadata.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT = new(26,
        nameof(E_UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT),
        "Downloading metadata timeout expired.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_EXTRACTION = new(27,
        nameof(E_UPDATE_METADATA_ERROR_EXTRACTION),
        "Error decompressing metadata (protected/corrupted/unknown).");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_EXTRACTION_CONTENT = new(28,
        nameof(E_UPDATE_METADATA_ERROR_EXTRACTION_CONTENT),
        "Metadata content corrupted.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA = new(29,
        nameof(E_UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA),
        "Metadata missing.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_SYNC = new(30,
        nameof(E_UPDATE_METADATA_ERROR_SYNC),
        "Error during synchronization of metadata.");

    public static readonly BelraRoStatusCode E_UPDATE_METADATA_ERROR_UNKNOWN = new(31,
        nameof(E_UPDATE_METADATA_ERROR_UNKNOWN),
        "Error downloading/processing/synchronization of metadata.");

    public static readonly BelraRoStatusCode E_INSTALLATION_ERROR_METADATA_FILE = new(32,
        nameof(E_INSTALLATION_ERROR_METADATA_FILE),
        "Error on metadata file.");

    public static readonly BelraRoStatusCode E_INSTALLATION_ERROR = new(33, nameof(E_INSTALLATION_ERROR),
        "Error on installation of the component (Package Not Found/Corrupted/Protected) or (Installation Fails/Timeout).");

    /// <summary>
    /// Value 34 is skipped because S_DOWNLOADING already returns it; the next free value is 37.
    /// </summary>
    public static readonly BelraRoStatusCode E_BINARIES_HASH_ERROR = new(35, nameof(E_BINARIES_HASH_ERROR),
        "Component hash is invalid.");

    public static readonly BelraRoStatusCode E_BINARIES_FAILED_DOWNLOAD = new(36, nameof(E_BINARIES_FAILED_DOWNLOAD),
        "Error downloading binaries.");
}
