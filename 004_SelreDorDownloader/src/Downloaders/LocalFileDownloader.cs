/*
 * Copies a local file into a destination folder in 1 MB chunks, reporting progress after each
 * chunk and ending with a DownloadFinished event that carries any caught exception. Both callbacks
 * may be null, and Cancel takes effect at the next read or write through the token kept in a
 * field.
 */
using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Extensions;

namespace SelreDor.Downloader.Downloaders;
internal sealed class LocalFileDownloader : IDownloader
{
    private CancellationTokenSource _cts;
    public void Cancel() => _cts?.Cancel();
    public void Dispose() => _cts?.Dispose();
    public async Task DownloadAsync(
        Guid requestId,
        DownloadSource source,
        DirectoryInfo destination,
        Action<DownloadProgressChanged> ProgressChanged = null,
        Action<DownloadFinished> DownloadFinished = null)
    {
        try
        {
            _cts = new CancellationTokenSource();
            _cts.Token.ThrowIfCancellationRequested();

            // 1MB buffer
            byte[] buffer = new byte[1024 * 1024];
            await using var sourceStream = new FileStream(source.Value, FileMode.Open, FileAccess.Read);
            {
                long fileLength = sourceStream.Length;

                if (!Directory.Exists(destination.FullName))
                    Directory.CreateDirectory(destination.FullName);

                var destinationPath = Path.Combine(destination.FullName, Path.GetFileName(source.Value));

                // FileMode.Create overwrites an existing file of the same name; FileShare.Read
                // lets others read it during the copy.
                await using var destinationStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.Read);

                long totalBytes = 0;
                int currentBlockSize;

                while ((currentBlockSize = await sourceStream.ReadAsync(buffer, _cts.Token)) > 0)
                {
                    totalBytes += currentBlockSize;
                    // Bytes read so far over the length taken at open: a 3 MB file gives about
                    // 33.3, 66.7 and 100. An empty file never enters the loop, so no division by
                    // zero occurs.
                    double percentage = ((double)totalBytes * 100.0) / fileLength;
                    await destinationStream.WriteAsync(buffer.AsMemory(0, currentBlockSize), _cts.Token);

                    ProgressChanged?.Invoke(
                        new(requestId, source, percentage, fileLength.ToMegabytes()));
                }

                // Flushing and disposing first means the file is complete on disk when the caller
                // hears it finished.
                await destinationStream.FlushAsync();
                await destinationStream.DisposeAsync();

                DownloadFinished?.Invoke(new(requestId, source));
            }
        }
        catch (Exception ex)
        {
            DownloadFinished?.Invoke(new(requestId, source, ex));
        }
    }

    public Task<float> GetSizeInMegaBytesAsync(DownloadSource source)
        => Task.FromResult(new FileInfo(source.Value).Length.ToMegabytes());

    public void Resume() => throw new NotImplementedException();

    public void Stop() => throw new NotImplementedException();
}
