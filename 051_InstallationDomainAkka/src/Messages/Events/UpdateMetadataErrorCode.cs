/*
 * Lists metadata update failure codes and forms the middle of a conversion chain. Download and
 * extraction codes are first converted into these codes, which are then converted into an
 * InstallationStatus. Each conversion is an explicit cast that switches on the source's Name text,
 * so any instance with a matching name maps the same way. A null source throws when its Name is
 * read. For example, InvalidMetadataCode.CORRUPTED becomes ExtractionErrorCode.CONTENT_CORRUPTED,
 * then EXTRACTION_CONTENT_CORRUPTED_FAILURE, then UPDATE_METADATA_ERROR_EXTRACTION_CONTENT.
 */
using System.Dynamic;

namespace InstallationDomain.Akka.Messages.Events
{
    public class UpdateMetadataErrorCode : Ixdalin.Foundation.Enumeration
    {
        public static readonly UpdateMetadataErrorCode NO_COMPRESSED_FILE = new UpdateMetadataErrorCode(1, "NO_COMPRESSED_FILE");
        public static readonly UpdateMetadataErrorCode DOWNLOAD_CONNECTION_FAILURE = new UpdateMetadataErrorCode(2, "DOWNLOAD_CONNECTION_FAILURE");
        public static readonly UpdateMetadataErrorCode DOWNLOAD_TIMEOUT_FAILURE = new UpdateMetadataErrorCode(3, "DOWNLOAD_TIMEOUT_FAILURE");
        public static readonly UpdateMetadataErrorCode DOWNLOAD_FAILURE = new UpdateMetadataErrorCode(4, "DOWNLOAD_FAILURE");
        public static readonly UpdateMetadataErrorCode EXTRACTION_PROTECTED_CORRUPTED_FAILURE = new UpdateMetadataErrorCode(5, "EXTRACTION_PROTECTED_CORRUPTED_FAILURE");
        public static readonly UpdateMetadataErrorCode EXTRACTION_CONTENT_CORRUPTED_FAILURE = new UpdateMetadataErrorCode(6, "EXTRACTION_CONTENT_CORRUPTED_FAILURE");
        public static readonly UpdateMetadataErrorCode EXTRACTION_MISSING_METADATA_FAILURE = new UpdateMetadataErrorCode(7, "EXTRACTION_MISSING_METADATA_FAILURE");
        public static readonly UpdateMetadataErrorCode SYNC_FAILURE = new UpdateMetadataErrorCode(8, "SYNC_FAILURE");
        public UpdateMetadataErrorCode() : base() { }

        private UpdateMetadataErrorCode(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Timeout and connection failures keep their own codes. Invalid requests, unknown failures
        /// and unlisted names all collapse to DOWNLOAD_FAILURE.
        /// </summary>
        public static explicit operator UpdateMetadataErrorCode(DownloadErrorCode downloadErrorCode) => downloadErrorCode.Name switch
        {
            nameof(DownloadErrorCode.TIMEOUT_FAILURE) => DOWNLOAD_TIMEOUT_FAILURE,
            nameof(DownloadErrorCode.CONNECTION_FAILURE) => DOWNLOAD_CONNECTION_FAILURE,
            nameof(DownloadErrorCode.INVALID_REQUEST) => DOWNLOAD_FAILURE,
            nameof(DownloadErrorCode.UNKNOWN_FAILURE) => DOWNLOAD_FAILURE,
            _ => DOWNLOAD_FAILURE
        };

        /// <summary>
        /// Each extraction code has its own counterpart, and unlisted names fall back to the
        /// protected/corrupted failure.
        /// </summary>
        public static explicit operator UpdateMetadataErrorCode(ExtractionErrorCode extractErrorCode) => extractErrorCode.Name switch
        {
            nameof(ExtractionErrorCode.PROTECTED_CORRUPTED_UNKNOWN) => EXTRACTION_PROTECTED_CORRUPTED_FAILURE,
            nameof(ExtractionErrorCode.CONTENT_CORRUPTED) => EXTRACTION_CONTENT_CORRUPTED_FAILURE,
            nameof(ExtractionErrorCode.METADATA_MISSING) => EXTRACTION_MISSING_METADATA_FAILURE,
            _ => EXTRACTION_PROTECTED_CORRUPTED_FAILURE
        };


        /// <summary>
        /// Each of the eight codes maps to its own status. A name outside these, such as one from
        /// the parameterless constructor, gives UPDATE_METADATA_ERROR_UNKNOWN.
        /// </summary>
        public static explicit operator InstallationStatus(UpdateMetadataErrorCode updateMetadataErrorCode) => updateMetadataErrorCode.Name switch
        {
            nameof(NO_COMPRESSED_FILE) => InstallationStatus.UPDATE_METADATA_ERROR_FILE,
            nameof(DOWNLOAD_CONNECTION_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_CONNECTION,
            nameof(DOWNLOAD_TIMEOUT_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_TIMEOUT,
            nameof(DOWNLOAD_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_DOWNLOAD_UNKNOWN,
            nameof(EXTRACTION_PROTECTED_CORRUPTED_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION,
            nameof(EXTRACTION_CONTENT_CORRUPTED_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_CONTENT,
            nameof(EXTRACTION_MISSING_METADATA_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_EXTRACTION_MISSING_METADATA,
            nameof(SYNC_FAILURE) => InstallationStatus.UPDATE_METADATA_ERROR_SYNC,
            _ => InstallationStatus.UPDATE_METADATA_ERROR_UNKNOWN
        };
    }
}
