/*
 * Contract the download manager uses to get a downloader for a source.
 */
using SelreDor.Downloader.Downloaders;
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Actors.Services;

internal interface IDownloaderSelector
{
    IDownloader GetDownloader(DownloadSource source);
}
