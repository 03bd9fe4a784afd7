/*
 * Lists the outcomes of syncing metadata updates, each with a numeric value, a name and a Success
 * flag. Only SUCCESS is marked successful, and MetadataProcessedStatus turns every other entry,
 * NO_COMMANDS_TO_SYNC included, into its SYNC_FAILURE.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Metadata;

public class MetadataUpdateStatus : Enumeration
{
    public static readonly MetadataUpdateStatus UNKNOWN = new(0, nameof(UNKNOWN), false);
    public static readonly MetadataUpdateStatus SUCCESS = new(1, nameof(SUCCESS), true);
    public static readonly MetadataUpdateStatus SYNC_FAILURE = new(2, nameof(SYNC_FAILURE), false);
    public static readonly MetadataUpdateStatus NO_COMMANDS_TO_SYNC = new(3, nameof(NO_COMMANDS_TO_SYNC), false);

    public bool Success { get; }

    private MetadataUpdateStatus(
        int value,
        string name,
        bool success) : base(value, name)
    {
        Success = success.ThrowIfNull();
    }
}
