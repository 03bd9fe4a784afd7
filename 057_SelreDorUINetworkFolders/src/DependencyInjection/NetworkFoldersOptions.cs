/*
 * Settings record with defaults: Pooling of one minute, MaxMappedFolders of 5, first drive letter
 * F.
 */
namespace SelreDor.UI.NetworkFolders.DependencyInjection;

internal sealed record NetworkFoldersOptions
{
    public const string NAME = "NetworkFolders";

    public TimeSpan Pooling { get; init; } = TimeSpan.FromMinutes(1);

    public int MaxMappedFolders { get; init; } = 5;

    public char FirstDriveLetter { get; init; } = 'F';
}
