// Stand-in for the "Downloader" NuGet package (not served here): a plain single-stream HTTP GET
// through HttpClient that writes the body to a file and reports progress after each block.
using System.ComponentModel;

namespace Downloader;

internal sealed class HttpDownload : IDownload
{
    private const int BufferSize = 81920;

    private readonly Uri _url;
    private readonly string _filePath;
    private readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    public HttpDownload(Uri url, string filePath)
    {
        _url = url;
        _filePath = filePath;
    }

    public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
    public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

    public async Task StartAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // This stub reads one stream and ends the transfer at the first error. The package can
            // split a file into parallel chunks and retry after a failure.
            using var response = await _client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            var total = response.Content.Headers.ContentLength ?? -1;
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);

            await using (var source = await response.Content.ReadAsStreamAsync(cancellationToken))
            await using (var target = new FileStream(_filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var buffer = new byte[BufferSize];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                    received += read;
                    DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(received, total));
                }
            }

            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
        }
        catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested)
        {
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, true, null));
        }
        catch (Exception ex)
        {
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, null));
        }
    }

    public void Dispose() => _client.Dispose();
}
