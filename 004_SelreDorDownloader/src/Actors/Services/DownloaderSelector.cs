/*
 * Chooses the downloader for a download source, building HTTP downloaders from an injected HTTP
 * client factory.
 */
using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Downloader.Downloaders;

namespace SelreDor.Downloader.Actors.Services;

using System.Net.Http;

internal sealed class DownloaderSelector : IDownloaderSelector
{
    private readonly IHttpClientFactory _httpClientFactory;

    public DownloaderSelector(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// Every call returns a new instance, and an unmatched source throws InvalidOperationException.
    /// </summary>
    public IDownloader GetDownloader(DownloadSource source) => source switch
    {
        DownloadSource.HttpSource => new HttpFileDownloader(_httpClientFactory),
        DownloadSource.DirectoryFolderSource => new LocalFileDownloader(),
        _ => throw new InvalidOperationException("Invalid download source")
    };
}
