using SelreDor.Security.Akka.Messages.Contracts;

namespace InstallationDomain.Akka.Features.Binaries.Messages.Events;

/// <summary>
/// Return the Status of the Download (if it was able/or not to download the files)
/// </summary>
/// <param name="CorrelationId"></param>
/// <param name="Status"></param>
internal sealed record BinariesDownloaded(Guid CorrelationId, DownloadStatus Status) : MessageIdentifiable<Guid>(CorrelationId)
{
    /// <summary>
    /// Status starts as UNKNOWN; only this constructor sets ComponentName, which otherwise stays
    /// null unless given in an initializer.
    /// </summary>
    public BinariesDownloaded(Guid correlationId, string componentName):this(correlationId, DownloadStatus.UNKNOWN)
    {
        ComponentName = componentName;
    }

    public string ComponentName { get; init; } = null!;
}
