/*
 * Contract for one downloader instance, which runs a single download reporting through callbacks
 * and can give a source's size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Downloaders;

internal interface IDownloader : IDisposable
{
    Task DownloadAsync(
        Guid requestId,
        DownloadSource source,
        DirectoryInfo destination,
        Action<DownloadProgressChanged> progressChanged,
        Action<DownloadFinished> downloadFinished);
    
    Task<float> GetSizeInMegaBytesAsync(DownloadSource source);

    /// <summary>
    /// Cancel, stop and resume take no id, so they act on this instance's own download, which is
    /// why the manager keeps one instance per entry.
    /// </summary>
    void Cancel();
    
    void Stop();
    
    void Resume();
}
