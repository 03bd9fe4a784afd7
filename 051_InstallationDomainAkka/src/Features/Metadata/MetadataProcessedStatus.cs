/*
 * Holds the overall outcome of processing a metadata package and folds the results of earlier
 * steps (extraction, download, validation and update) into it through explicit conversions. Each
 * conversion switches on the source's Name string, so a renamed source entry silently drops to
 * that conversion's default arm. Only SUCCESS has its Success flag set, so callers can test
 * Success instead of comparing against each failure entry.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Metadata;

public class MetadataProcessedStatus : Enumeration
{
    public static readonly MetadataProcessedStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly MetadataProcessedStatus SUCCESS = new(1, nameof(SUCCESS), true);

    public static readonly MetadataProcessedStatus NO_COMPRESSED_FILE = new(2, nameof(NO_COMPRESSED_FILE), false);
    
    public static readonly MetadataProcessedStatus DOWNLOAD_CONNECTION_FAILURE =
        new(3, nameof(DOWNLOAD_CONNECTION_FAILURE), false);

    public static readonly MetadataProcessedStatus DOWNLOAD_TIMEOUT_FAILURE =
        new(4, nameof(DOWNLOAD_TIMEOUT_FAILURE), false);

    public static readonly MetadataProcessedStatus DOWNLOAD_FAILURE = new(5, nameof(DOWNLOAD_FAILURE), false);

    public static readonly MetadataProcessedStatus
        EXTRACTION_PROTECTED_CORRUPTED_FAILURE =
            new(6, nameof(EXTRACTION_PROTECTED_CORRUPTED_FAILURE), false);

    public static readonly MetadataProcessedStatus EXTRACTION_CONTENT_CORRUPTED_FAILURE =
        new(7, nameof(EXTRACTION_CONTENT_CORRUPTED_FAILURE), false);

    public static readonly MetadataProcessedStatus EXTRACTION_MISSING_METADATA_FAILURE =
        new(8, nameof(EXTRACTION_MISSING_METADATA_FAILURE), false);

    public static readonly MetadataProcessedStatus EXTRACTION_METADATA_FAILURE_UNKNOWN =
        new(9, nameof(EXTRACTION_METADATA_FAILURE_UNKNOWN), false);

    public static readonly MetadataProcessedStatus COMPONENT_INVALID = new(10, nameof(COMPONENT_INVALID), false);
    public static readonly MetadataProcessedStatus SYNC_FAILURE = new(11, nameof(SYNC_FAILURE), false);
    
    public static readonly MetadataProcessedStatus TIMEOUT = new(12, nameof(TIMEOUT), false);


    public bool Success { get; }

    private MetadataProcessedStatus(
        int value,
        string name,
        bool success) : base(value, name)
    {
        Success = success.ThrowIfNull();
    }

    /// <summary>
    /// Extraction failures map to the matching EXTRACTION_* entry or to NO_COMPRESSED_FILE. Any
    /// other extraction name, UNKNOWN included, becomes EXTRACTION_METADATA_FAILURE_UNKNOWN.
    /// </summary>
    public static explicit operator MetadataProcessedStatus(ExtractionStatus extractionStatus)
        => extractionStatus.Name switch
        {
            nameof(ExtractionStatus.PROTECTED_OR_CORRUPTED) => EXTRACTION_PROTECTED_CORRUPTED_FAILURE,
            nameof(ExtractionStatus.CONTENT_CORRUPTED) => EXTRACTION_CONTENT_CORRUPTED_FAILURE,
            nameof(ExtractionStatus.METADATA_MISSING) => EXTRACTION_MISSING_METADATA_FAILURE,
            nameof(ExtractionStatus.NO_COMPRESSED_FILE_SUPPORTED) => NO_COMPRESSED_FILE,
            _ => EXTRACTION_METADATA_FAILURE_UNKNOWN
        };

    /// <summary>
    /// A cancelled download is reported as a timeout, and an unknown one as a connection failure.
    /// Every other download name becomes the general DOWNLOAD_FAILURE.
    /// </summary>
    public static explicit operator MetadataProcessedStatus(DownloadStatus downloadStatus)
        => downloadStatus.Name switch
        {
            nameof(DownloadStatus.CANCELLED) => DOWNLOAD_TIMEOUT_FAILURE,
            nameof(DownloadStatus.UNKNOWN) => DOWNLOAD_CONNECTION_FAILURE,
            _ => DOWNLOAD_FAILURE
        };

    /// <summary>
    /// Here nameof(SUCCESS) is this class's own entry, whose name string "SUCCESS" matches the
    /// validation entry of the same name. Validation UNKNOWN falls to
    /// EXTRACTION_METADATA_FAILURE_UNKNOWN, and validation TIMEOUT keeps its own TIMEOUT entry
    /// here.
    /// </summary>
    public static explicit operator MetadataProcessedStatus(MetadataValidationStatus updatestatus)
        => updatestatus.Name switch
        {
            nameof(SUCCESS) => SUCCESS,
            nameof(MetadataValidationStatus.METADATA_MISSING) => EXTRACTION_MISSING_METADATA_FAILURE,
            nameof(MetadataValidationStatus.CORRUPTED) => EXTRACTION_CONTENT_CORRUPTED_FAILURE,
            nameof(MetadataValidationStatus.TIMEOUT) => TIMEOUT,
            _ => EXTRACTION_METADATA_FAILURE_UNKNOWN
        };

    /// <summary>
    /// Only SUCCESS passes through. UNKNOWN, SYNC_FAILURE and NO_COMMANDS_TO_SYNC all become
    /// SYNC_FAILURE.
    /// </summary>
    public static explicit operator MetadataProcessedStatus(MetadataUpdateStatus updatestatus)
        => updatestatus.Name switch
        {
            nameof(SUCCESS) => SUCCESS,
            _ => SYNC_FAILURE
        };
}
