/*
 * Public entry point: start a download with progress and finish callbacks, cancel the downloads of
 * a request, or get a source's size in megabytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Akka.Actor;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Client.Contract;

public interface IDownloaderClient
{
    void DownloadFile(
        Guid requestId,
        DownloadSource downloadSource,
        DirectoryInfo destinationDirectory,
        Action<DownloadProgressChanged> progressChanged,
        Action<DownloadFinished> downloadFinished);

    void Cancel(Guid requestId);
    
    Task<float> GetFileSizeInMBAsync(DownloadSource source);
}
