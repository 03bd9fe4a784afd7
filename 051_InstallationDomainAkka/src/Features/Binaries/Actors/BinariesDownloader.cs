/*
 * Downloads a set of binaries one after another and reports progress and one final result to the
 * parent actor. When a request arrives, it first adds up every file's size. If any size lookup
 * fails, it stops at once and reports the failing component's name. Otherwise it queues the files
 * and starts the first one. Each file's finished callback starts the next file. Callbacks send
 * their results to the actor itself, so the parent is told from the actor's own message handlers.
 * A receive timeout cancels the whole request.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Ixdalin.Foundation.Collections.Generic;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Binaries.Messages.Commands;
using InstallationDomain.Akka.Features.Binaries.Messages.Events;
using SelreDor.Downloader.Client;
using SelreDor.Downloader.Client.Contract;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;

namespace InstallationDomain.Akka.Features.Binaries.Actors;

internal sealed class BinariesDownloader : ReceiveActor
{
    public const string Name = "BinariesDownloader";
    private readonly IDownloaderClient _downloader;
    /// <summary>
    /// Files still to download: the key is the download source, and the value holds the component
    /// name reported on failure and the destination directory.
    /// </summary>
    private readonly Queue<KeyValuePair<DownloadSource, (string Source, DirectoryInfo Destination)>> _downloadQueue = new();
    /// <summary>
    /// Self can only be read inside the actor's context, so it is stored here for the download
    /// callbacks to use.
    /// </summary>
    private IActorRef _self;
    /// <summary>
    /// Correlation id of the current request, reused for progress messages, the result and
    /// cancellation.
    /// </summary>
    private Guid _requestId;

    public BinariesDownloader(IDownloaderClient downloader)
    {
        _downloader = downloader;

        ReceiveAsync<DownloadBinaries>(Handle);
        Receive<ReceiveTimeout>(Handle);
        Receive<BinariesDownloaded>(Handle);
        Receive<BinariesProgressChanged>(Handle);
    }

    public static Props Props =>
        DependencyResolver.For(Context.System).Props<BinariesDownloader>();

    /// <summary>
    /// If handling a DownloadBinaries throws, the parent still receives a result with UNKNOWN
    /// status.
    /// </summary>
    public override void AroundPreRestart(Exception cause, object message)
    {
        base.AroundPreRestart(cause, message);

        if (message is DownloadBinaries)
            Context.Parent.Tell(new BinariesDownloaded(_requestId, DownloadStatus.UNKNOWN));
    }

    private async Task Handle(DownloadBinaries msg)
    {
        var (totalSize, componentWithError) = await GetFullPackageSizeAsync(msg.Binaries);
        if (componentWithError != null)
        {
            Context.Parent.Tell(new BinariesDownloaded(msg.CorrelationId, componentWithError));
            return;
        }

        // The timeout is set only after the sizes are known. Each message the actor receives,
        // including progress messages sent to itself, restarts it.
        SetReceiveTimeout(msg.Timeout);
        _self = Self;
        _requestId = msg.CorrelationId;

        msg.Binaries.ForEach(binaries =>
            _downloadQueue.Enqueue(
                new KeyValuePair<DownloadSource, (string Source, DirectoryInfo Destination)>(
                    DownloadSource.Create(binaries.SourceUri),
                    (binaries.ComponentName, binaries.Destination))
            )
        );

        var fullPackageSizeAlreadyDownloaded = 0d;

        // Downloads run strictly one at a time: the next file starts only from the previous file's
        // finished callback.
        DownloadNextFile();
        return;

        void DownloadNextFile()
        {
            // An empty queue means every file has finished, and this also covers a request with no
            // binaries at all.
            if (!_downloadQueue.TryDequeue(out var download))
            {
                _self.Tell(new BinariesDownloaded(_requestId, DownloadStatus.SUCCESS));
                return;
            }

            // Only the destination's parent folder is created here; the destination itself is
            // handed to the downloader.
            if (!Directory.Exists(download.Value.Destination.Parent!.FullName))
                Directory.CreateDirectory(download.Value.Destination.Parent.FullName);

            var fullDestination =
                new DirectoryInfo(Path.Join(download.Value.Destination.FullName, Path.GetFileName(download.Key.Value)));
            var binaryProgress = 0d;
            var binarySizeDownloaded = 0d;

            _downloader.DownloadFile(_requestId, download.Key, download.Value.Destination,
                (DownloadProgressChanged args) =>
                {
                    // When the total size is zero, for example when every size lookup returned 0,
                    // no progress is reported.
                    if (totalSize <= 0)
                        return;

                    // Limits reports to whole-percent steps: after 10 was reported, 11.7 truncates
                    // to 11 and is skipped, while 12.3 is sent; exactly 100 always gets through.
                    if ((int)args.Percentage <= binaryProgress + 1d && !args.Percentage.Equals(100))
                        return;

                    // An unknown size counts as 1 MB so the progress calculation still has a size
                    // to work with.
                    var binarySize = args.TotalSizeInMB <= 0 ? 1 : (int)args.TotalSizeInMB;

                    binaryProgress = args.Percentage;
                    binarySizeDownloaded = (binarySize * binaryProgress) / 100;
                    // Overall progress example: with 200 MB in total, 50 MB from finished files
                    // and a 100 MB file at 40%, the result is (50 + 40) * 100 / 200 = 45.
                    var fullPackageProgress = ((fullPackageSizeAlreadyDownloaded + binarySizeDownloaded) * 100) / totalSize;

                    _self.Tell(new BinariesProgressChanged(_requestId, args.Source, fullDestination, binaryProgress, binarySize, fullPackageProgress));
                },
                (DownloadFinished args) =>
                {
                    // A failed file stops the whole batch: the component name is sent as the error
                    // result, and the queue is emptied so no further file starts.
                    if (args.Exception != null)
                    {
                        _self.Tell(new BinariesDownloaded(_requestId, download.Value.Source));
                        _downloadQueue.Clear();
                        return;
                    }

                    // Adds this file's last reported downloaded size; if its final callback
                    // reported 100, this is the whole file.
                    fullPackageSizeAlreadyDownloaded += binarySizeDownloaded;
                    DownloadNextFile();
                });
        }
    }

    /// <summary>
    /// The timeout is turned off before cancelling so it does not fire again while the cancellation
    /// is handled.
    /// </summary>
    private void Handle(ReceiveTimeout _)
    {
        SetReceiveTimeout(null);
        _downloader.Cancel(_requestId);
    }

    /// <summary>
    /// Every final result, success or failure, arrives here; the timeout is turned off before the
    /// result is forwarded.
    /// </summary>
    private void Handle(BinariesDownloaded msg)
    {
        SetReceiveTimeout(null);
        Context.Parent.Tell(msg);
    }

    private void Handle(BinariesProgressChanged msg) =>
        Context.Parent.Tell(msg);

    /// <summary>
    /// Starts every size lookup at once and awaits them together. It returns the sum in MB, or zero
    /// plus the name of a component whose lookup failed.
    /// </summary>
    private async Task<(float TotalSize, string? ComponentWithError)> GetFullPackageSizeAsync(IEnumerable<BinaryToDownload> binaries)
    {
        var tasks = new Dictionary<string, Task<float>>();

        foreach (var binary in binaries)
        {
            try
            {
                var task = _downloader.GetFileSizeInMBAsync(DownloadSource.Create(binary.SourceUri));
                // A duplicate component name makes Add throw, and the catch reports that as an
                // error for that component.
                tasks.Add(binary.ComponentName, task);
            }
            catch
            {
                return (0, binary.ComponentName);
            }
        }

        try
        {
            var completed = await Task.WhenAll(tasks.Values);
            return (completed.Sum(), null);
        }
        catch
        {
            // When several lookups fail, the dictionary's enumeration order decides which
            // component is reported.
            var faultedTask = tasks.FirstOrDefault(x => x.Value.IsFaulted);
            return (0, faultedTask.Key);
        }
    }
}
