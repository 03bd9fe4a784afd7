// Stand-in for the "Downloader" NuGet package (not served here): progress of one transfer.
namespace Downloader;

public class DownloadProgressChangedEventArgs : EventArgs
{
    public DownloadProgressChangedEventArgs(long receivedBytesSize, long totalBytesToReceive)
    {
        ReceivedBytesSize = receivedBytesSize;
        TotalBytesToReceive = totalBytesToReceive;
    }

    public long ReceivedBytesSize { get; }

    /// <summary>
    /// -1 when the server sends no Content-Length.
    /// </summary>
    public long TotalBytesToReceive { get; }

    /// <summary>
    /// 0 to 100; 0 while the total is unknown.
    /// </summary>
    public double ProgressPercentage
        => TotalBytesToReceive > 0 ? ReceivedBytesSize * 100.0 / TotalBytesToReceive : 0;
}
