/*
 * Actor that tracks active file downloads and routes control messages to them. A DownloadFile
 * message gets a downloader for its source, records it under its request id and source, and starts
 * it. The finish callback forwards the result and removes the entry. Resume, stop and cancel
 * messages find every entry with a given request id and call the matching method on each
 * downloader.
 */
using System.Collections.Concurrent;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Akka.Hosting;
using SelreDor.Downloader.Actors.Commands;
using SelreDor.Downloader.Actors.Services;
using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Downloader.Downloaders;


namespace SelreDor.Downloader.Actors;

internal sealed class DownloaderManager : UntypedActor
{
    private readonly IDownloaderSelector _downloaderSelector;
    /// <summary>
    /// Keyed by request id and source, so one request can hold several downloads with different
    /// sources.
    /// </summary>
    private readonly ConcurrentDictionary<(Guid requestId, DownloadSource source), IDownloader> _filesToDownload;
    private readonly ILoggingAdapter _logger;

    public DownloaderManager(IDownloaderSelector downloaderSelector)
    {
        _downloaderSelector = downloaderSelector;
        _filesToDownload = new ConcurrentDictionary<(Guid, DownloadSource), IDownloader>();
        _logger = Logging.GetLogger(Context);
    }

    protected override void OnReceive(object message)
    {
        switch (message)
        {
            case IDownloaderCommand command:
                // The dynamic cast picks the Handle overload by the runtime type of the command.
                Handle((dynamic)command);
                break;
            default:
                _logger.Debug($"No valid handler found for the message: {message.GetType()}");
                break;
        }
    }

    public static IActorRef CreateActor(ActorSystem system, IActorRegistry registry)
    {
        // Props come from the dependency resolver, so the selector is injected. The actor is named
        // after its type, so one system holds only one.
        var actor = system.ActorOf(DependencyResolver.For(system).Props<DownloaderManager>(), nameof(DownloaderManager));

        registry.Register<DownloaderManager>(actor);

        return actor;
    }

    private void Handle(DownloadFile command)
    {
        var downloader = _downloaderSelector.GetDownloader(command.Source);

        // A repeated request id and source pair is ignored, and the newly selected downloader is
        // dropped.
        if (!_filesToDownload.TryAdd((command.CorrelationId, command.Source), downloader))
        {
            return;
        }

        _logger.Info("[{0}] Start downloading file {1} to {2}", command.CorrelationId, command.Source, command.Destination);

        // The returned task is not awaited, so Handle returns at once and completion is seen only
        // through the finish callback.
        downloader.DownloadAsync(
            command.CorrelationId,
            command.Source,
            command.Destination,
            args => command.ProgressChanged(args),
            args =>
            {
                _logger.Info("[{0}] File {1} downloaded", command.CorrelationId, command.Source, command.Destination);

                if (args.Exception is not null)
                {
                    _logger.Error(args.Exception.Message);
                }

                command.DownloadFinished(args);

                // The entry is removed by the id the downloader reports, so that id must equal the
                // correlation id for the entry to go.
                _filesToDownload.Remove((args.RequestId, command.Source), out _);
            });
    }

    private void Handle(ResumeDownload command)
    {
        _logger.Info("[{0}] Resuming...", command.RequestId);

        GetDownloaders(command.RequestId).ToList().ForEach(x => x.Resume());
    }

    private void Handle(StopDownload command)
    {
        _logger.Info("[{0}] Stopping...", command.RequestId);
        
        GetDownloaders(command.RequestId).ToList().ForEach(x => x.Stop());
    }

    private void Handle(CancelDownload command)
    {
        _logger.Info("[{0}] Cancelling...", command.RequestId);
        
        GetDownloaders(command.RequestId).ToList().ForEach(x => x.Cancel());
    }

    /// <summary>
    /// Lookup by request id only, so control messages reach every source of that request.
    /// </summary>
    private IEnumerable<IDownloader> GetDownloaders(Guid requestId) => _filesToDownload
        .Where(x => x.Key.requestId.Equals(requestId))
        .Select(x => x.Value);
}
