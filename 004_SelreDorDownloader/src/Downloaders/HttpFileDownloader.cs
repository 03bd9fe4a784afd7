/*
 * Downloads a URL into a destination folder through the Downloader library's builder, and turns
 * the library's progress and completion events into this program's event records for the caller's
 * callbacks. The token source and download object live in fields, so Cancel and Dispose act on
 * whichever download was started last. Size lookups use an HTTP HEAD request.
 */
using Downloader;
using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Extensions;

namespace SelreDor.Downloader.Downloaders;

internal sealed class HttpFileDownloader : IDownloader
{
    private readonly IHttpClientFactory _httpClientFactory;
    private CancellationTokenSource _cts;
    private IDownload _downloader;

    public HttpFileDownloader(IHttpClientFactory httpClientFactory)
        => _httpClientFactory = httpClientFactory;

    public void Cancel() => _cts?.Cancel();
    public void Dispose()
    {
        _downloader?.Dispose();
        _cts?.Dispose();
    }
    public async Task DownloadAsync(Guid requestId,
        DownloadSource source,
        DirectoryInfo destination,
        Action<DownloadProgressChanged> progressChanged,
        Action<DownloadFinished> downloadFinished)
    {
        try
        {
            _cts = new CancellationTokenSource();

            _downloader = DownloadBuilder.New()
                .WithUrl(source.Value)
                .WithDirectory(destination.FullName)
                    .WithFileName(Path.GetFileName(source.Value))
                .Build();

            _downloader.DownloadProgressChanged += (_, e)
                => progressChanged.Invoke(
                    new(requestId, source, e.ProgressPercentage, e.TotalBytesToReceive.ToMegabytes()));

            // Errors the library reports reach the caller through e.Error here, while exceptions
            // thrown during setup or from StartAsync go to the catch, which also reports
            // DownloadFinished.
            _downloader.DownloadFileCompleted += (_, e)
                => downloadFinished.Invoke(new(requestId, source, e.Error));

            await _downloader.StartAsync(_cts.Token);
            _downloader.Dispose();
        }
        catch (Exception ex)
        {
            downloadFinished.Invoke(new(requestId, source, ex));
        }

    }

    public async Task<float> GetSizeInMegaBytesAsync(DownloadSource source)
    {
        HttpClient client = _httpClientFactory.CreateClient();
        // HEAD fetches only headers, so the size is known without downloading the body.
        var msg = new HttpRequestMessage(HttpMethod.Head, source.Value);
        var response = await client.SendAsync(msg);
        response.EnsureSuccessStatusCode();
        // A missing Content-Length header raises an exception instead of yielding zero; a
        // non-success status has already thrown at EnsureSuccessStatusCode.
        var length = response.Content.Headers.ContentLength?.ToMegabytes()
            ?? throw new Exception("Error obtaining total size for " + source.Value);
        return length;
    }
    public void Resume() => throw new NotImplementedException();
    public void Stop() => throw new NotImplementedException();
}
