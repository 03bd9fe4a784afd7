/*
 * Lists extraction failure codes and converts an InvalidMetadataCode into one of them by matching
 * its Name text.
 */
namespace InstallationDomain.Akka.Messages.Events
{
    public class ExtractionErrorCode : Ixdalin.Foundation.Enumeration
    {
        public static readonly ExtractionErrorCode PROTECTED_CORRUPTED_UNKNOWN = new ExtractionErrorCode(1, "PROTECTED_CORRUPTED_UNKNOWN");
        public static readonly ExtractionErrorCode CONTENT_CORRUPTED = new ExtractionErrorCode(2, "CONTENT_CORRUPTED");
        public static readonly ExtractionErrorCode METADATA_MISSING = new ExtractionErrorCode(3, "METADATA_MISSING");

        public ExtractionErrorCode() : base() { }

        private ExtractionErrorCode(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Matching goes by Name rather than by reference. CORRUPTED becomes CONTENT_CORRUPTED,
        /// METADATA_MISSING stays METADATA_MISSING, and any other name falls back to
        /// PROTECTED_CORRUPTED_UNKNOWN.
        /// </summary>
        public static explicit operator ExtractionErrorCode(InvalidMetadataCode invalidMetadataErrorCode) => invalidMetadataErrorCode.Name switch
        {
            nameof(InvalidMetadataCode.CORRUPTED) => CONTENT_CORRUPTED,
            nameof(InvalidMetadataCode.METADATA_MISSING) => METADATA_MISSING,
            _ => PROTECTED_CORRUPTED_UNKNOWN
        };
    }
}
