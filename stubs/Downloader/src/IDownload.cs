// Stand-in for the "Downloader" NuGet package (not served here): one file transfer, as
// 004_SelreDorDownloader's HttpFileDownloader uses it.
using System.ComponentModel;

namespace Downloader;

public interface IDownload : IDisposable
{
    event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

    /// <summary>
    /// Raised once at the end: Error is null on success; a cancelled transfer has Cancelled set
    /// and an OperationCanceledException as its Error.
    /// </summary>
    event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

    /// <summary>
    /// Failures and cancellation end in DownloadFileCompleted, not in a throw.
    /// </summary>
    Task StartAsync(CancellationToken cancellationToken = default);
}
