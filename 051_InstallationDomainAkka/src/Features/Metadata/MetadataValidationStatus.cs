/*
 * Lists the outcomes of validating extracted metadata, each with a numeric value, a name and a
 * Success flag; only SUCCESS has the flag set.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Metadata;

public sealed class MetadataValidationStatus : Enumeration
{
    public static readonly MetadataValidationStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly MetadataValidationStatus SUCCESS = new(1, nameof(SUCCESS), true);
    public static readonly MetadataValidationStatus CORRUPTED = new(2, nameof(CORRUPTED), false);
    public static readonly MetadataValidationStatus METADATA_MISSING = new(3, nameof(METADATA_MISSING), false);
    /// <summary>
    /// TIMEOUT has no counterpart in ExtractionStatus and converts to UNKNOWN there, while
    /// MetadataProcessedStatus keeps it as its own TIMEOUT.
    /// </summary>
    public static readonly MetadataValidationStatus TIMEOUT = new(4, nameof(TIMEOUT), false);
    

    public bool Success { get; }

    private MetadataValidationStatus(
        int value,
        string name,
        bool success) : base(value, name)
    {
        Success = success.ThrowIfNull();
    }
}
