/*
 * Forwards cancel and download calls to the DownloaderManager actor as CancelDownload and
 * DownloadFile messages, so these calls return before any work is done and results arrive later
 * through the callbacks; size queries bypass the actor and go straight to the downloader the
 * selector picks.
 */
using Akka.Actor;
using Akka.Hosting;
using SelreDor.Downloader.Actors;
using SelreDor.Downloader.Actors.Commands;
using SelreDor.Downloader.Actors.Services;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Client.Contract;

internal sealed class AkkaDownloaderFacadeService : IDownloaderClient
{
    private IRequiredActor<DownloaderManager> _downloaderManager;
    private IDownloaderSelector _selector;

    public AkkaDownloaderFacadeService(
        IRequiredActor<DownloaderManager> downloaderManager,
        IDownloaderSelector selector)
    {
        _downloaderManager = downloaderManager;
        _selector = selector;
    }

    public void Cancel(Guid requestId) => _downloaderManager.ActorRef.Tell(
            new CancelDownload(requestId));

    /// <summary>
    /// The source is rebuilt from its Value, so its subtype is chosen again by the http prefix
    /// rule.
    /// </summary>
    public void DownloadFile(Guid requestId, DownloadSource source, DirectoryInfo destination, Action<DownloadProgressChanged> progressChanged, Action<DownloadFinished> downloadFinished)
        => _downloaderManager.ActorRef.Tell(
            new DownloadFile(requestId,
                DownloadSource.Create(source.Value), destination, progressChanged, downloadFinished));

    public Task<float> GetFileSizeInMBAsync(DownloadSource source)
        => _selector.GetDownloader(source).GetSizeInMegaBytesAsync(source);
}
