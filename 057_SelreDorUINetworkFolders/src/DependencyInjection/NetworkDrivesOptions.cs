/*
 * Settings for the network folders feature, read from the "NetworkFolders" configuration section,
 * with defaults set in the constructor.
 */
namespace SelreDor.UI.NetworkFolders.DependencyInjection;

internal sealed record NetworkDrivesOptions
{
    public const string NAME = "NetworkFolders";

    public TimeSpan Pooling { get; init; }

    public int MaxMappedFolders { get; init; }

    public char FirstDriveLetter { get; init; }

    public NetworkDrivesOptions()
    {
        Pooling = TimeSpan.FromMinutes(1);

        MaxMappedFolders = 5;

        FirstDriveLetter = 'F';
    }
}
