/*
 * Defines the fixed set of archive extraction outcomes. Each outcome carries a numeric value, a
 * name and a Success flag, and a MetadataValidationStatus can be converted into one of them by
 * matching names.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Metadata;

public class ExtractionStatus : Enumeration
{
    public static readonly ExtractionStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly ExtractionStatus SUCCESS = new(1, nameof(SUCCESS), true);
    public static readonly ExtractionStatus NO_COMPRESSED_FILE_SUPPORTED = new(2, nameof(NO_COMPRESSED_FILE_SUPPORTED), false);
    
    /// <summary>
    /// The numeric values do not follow declaration order: this entry holds 5, while the next two
    /// hold 3 and 4.
    /// </summary>
    public static readonly ExtractionStatus PROTECTED_OR_CORRUPTED = new(5, nameof(PROTECTED_OR_CORRUPTED), false);
    public static readonly ExtractionStatus CONTENT_CORRUPTED = new(3, nameof(CONTENT_CORRUPTED), false);
    public static readonly ExtractionStatus METADATA_MISSING = new(4, nameof(METADATA_MISSING), false);

    public bool Success { get; }

    private ExtractionStatus(
        int value,
        string name,
        bool success) : base(value, name)
    {
        Success = success.ThrowIfNull();
    }

    /// <summary>
    /// Matching is on the Name string, so UNKNOWN and SUCCESS pair with the validation entries of
    /// the same name. TIMEOUT and any unlisted name become UNKNOWN, and PROTECTED_OR_CORRUPTED is
    /// never produced here.
    /// </summary>
    public static explicit operator ExtractionStatus(MetadataValidationStatus metadataStatus)
        => metadataStatus.Name switch
        {
            nameof(UNKNOWN) => UNKNOWN,
            nameof(SUCCESS) => SUCCESS,
            nameof(MetadataValidationStatus.CORRUPTED) => CONTENT_CORRUPTED,
            nameof(MetadataValidationStatus.METADATA_MISSING) => METADATA_MISSING,
            _ => UNKNOWN
        };
}
