/*
 * Downloads one file from a URL into a target folder through a child downloader actor and reports
 * the outcome to the requester. A DownloadRequest received in Ready records the file name, guid
 * and folder, creates the folder if it is missing, arms a receive timeout, sends DownloadFile to
 * the downloader and switches to Downloading. The downloader's Result of DownloadStatus becomes a
 * DownloadCompleted or DownloadFailure that the actor sends to itself. Those handlers clear the
 * timeout, return to Ready and forward the event to the requester; a failure also deletes the
 * target file on a background task. A receive timeout sends CancelDownload to the downloader.
 */
using Akka.Actor;
using Akka.Event;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using Logging = Ixdalin.Foundation.Akka.LogHandler.Logging;
using Ixdalin.Foundation.FileSystem;
using InstallationDomain.Akka.File;
using InstallationDomain.Akka.FileSystem.File;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;
using InstallationDomain.Akka.Services.Contract;
using ILogging = Ixdalin.Foundation.Akka.LogHandler.ILogging;

namespace InstallationDomain.Akka.Actors;

public class FileDownloadActor : ReceiveActor
{
    public const string Name = nameof(FileDownloadActor);

    private readonly FileFactory _fileFactory;
    private readonly ILogging _log;
    private readonly IActorRef _self;
    private readonly IActorRef _webClientDownloaderActor;
    /// <summary>
    /// Holds the sender of the latest DownloadRequest; every later completion or failure goes
    /// there, so a new request replaces it.
    /// </summary>
    private IActorRef? _requestor;
    public FileSystemAdapter _fileSystem;
    private string? _downloadFolder;
    private Guid _guid = Guid.Empty;
    private string _fileName;
    private double _progress;

    /// <summary>
    /// Null folder or file name parts are combined as empty strings; this path is used for result
    /// events after the request handler has finished.
    /// </summary>
    private string? _fullTargetFileName => _fileSystem.Combine(_downloadFolder ?? string.Empty, _fileName ?? string.Empty);

    public FileDownloadActor(IInstallationActorFactory actorFactory, FileFactory fileFactory, FileSystemAdapter fileSystem)
    {
        _webClientDownloaderActor = actorFactory.CreateActor("WebClientDownloaderActor", Context);
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _self = Self;
        _fileFactory = fileFactory;
        _fileSystem = fileSystem;

        Become(Ready);
    }

    /// <summary>
    /// This overload builds a default FileFactory and FileSystemAdapter; the other overload takes
    /// both as arguments.
    /// </summary>
    public static Props CreateProps(IInstallationActorFactory actorFactory) => Props.Create<FileDownloadActor>(actorFactory, new FileFactory(), new FileSystemAdapter());
    public static Props CreateProps(IInstallationActorFactory actorFactory, FileFactory fileFactory, FileSystemAdapter fileSystem)
        => Props.Create<FileDownloadActor>(actorFactory, fileFactory, fileSystem);

    protected override void Unhandled(object message)
    {
        _log.Debug(message.GetType().Name, "Message Unhandle");
    }

    protected override void PreStart()
    {
        _log.Debug("Started.");
        base.PreStart();
    }

    protected override void PostStop()
    {
        _log.Debug("Stopped.");
        base.PostStop();
    }

    private void Ready()
    {
        Receive<ReceiveTimeout>(msg =>
        {
            _log.Info("ReceiveTimeout", "Ready", string.Empty);
            RequestCancelationOfDownload(msg);
        });

        Receive<DownloadRequest>(msg =>
        {
            _log.Info("DownloadRequest", $"Guid: {msg.Guid} - RepositoryUrl: {msg.RepositoryUrl} - InstallationFolder: {msg.InstallationFolder} - IsValid: {msg.IsValid} - Timeout: {msg.Timeout}");
            HandleDownloadRequest(msg);
        });
    }

    private void Downloading()
    {
        Receive<ReceiveTimeout>(msg =>
        {
            _log.Info("ReceiveTimeout", "Downloading", string.Empty);
            RequestCancelationOfDownload(msg);
        });

        Receive<DownloadCompleted>(msg =>
        {
            _log.Info("DownloadCompleted", $"Guid: {msg.Guid}");
            HandleDownloadCompleted(msg);
        });

        Receive<DownloadFailure>(msg =>
        {
            _log.Warning("DownloadFailure", $"Guid: {msg.Guid} - ProgressPercentage: {msg.ProgressPercentage} - Message: {msg.Message} - Target: {msg.Target} - ErrorCode: {msg.ErrorCode.Name}");
            HandleDownloadFailure(msg);
        });

        Receive<Result<DownloadStatus, Exception>>(msg =>
        {
            _log.Info("DownloadStatus", $"isOk: {msg.IsOk} - isError: {msg.IsError}");
            HandleResult(msg);
        });
    }

    private void RequestCancelationOfDownload(ReceiveTimeout msg)
    {
        // The timeout is cleared first so it fires only once while cancellation is pending.
        SetReceiveTimeout(null);
        var cancelarDownload = new CancelDownload();
        _webClientDownloaderActor.Tell(cancelarDownload);
    }

    private void HandleDownloadRequest(DownloadRequest msg)
    {
        _requestor = Sender;
        // An invalid request sends the failure to the requester and to itself, and the actor stays
        // in Ready without contacting the downloader.
        if (!msg.IsValid)
        {
            _log.Warning($"Invalid download request - {msg.Guid}.");
            var errorMessage = $"Download canceled. Invalid download request: Details: {msg.Guid} - {msg.RepositoryUrl}";
            var downloadFailure = new DownloadFailure(msg.Guid, 0, errorMessage, msg.RepositoryUrl, DownloadErrorCode.INVALID_REQUEST);
            _requestor.Tell(downloadFailure);
            _self.Tell(downloadFailure);
            return;
        }

        _log.Info($"Starting download for url: {msg.RepositoryUrl}.");
        try
        {
            // Now using the repositoryUrl as path for the file, but it can be changed to a base URL that contains the file's uri as well.
            var sourcePath = new Uri(msg.RepositoryUrl, UriKind.Absolute);

            // Getting the file with path
            _fileName = _fileSystem.GetFileName(sourcePath.LocalPath);

            // Saving the Guiid for later usage.
            _guid = msg.Guid;

            // Saving the intallation folder for later usage.
            _downloadFolder = msg.InstallationFolder;

            // The folder is created before the download starts so the downloader has a place to
            // write the file.
            if (!_fileSystem.Exists(msg.InstallationFolder))
            {
                _fileSystem.CreateDirectory(msg.InstallationFolder);
            }

            // Here you can setup the time for how long the actor will wait for a message
            SetReceiveTimeout(msg.Timeout);

            // Saving the full target downloading folder
            var fullPath = _fileSystem.Combine(msg.InstallationFolder, _fileName);

            var downloadFile = new DownloadFile(sourcePath, fullPath);
            _webClientDownloaderActor.Tell(downloadFile);
        }
        catch (Exception ex)
        {
            // On any exception the actor stays in Ready and clears a timeout that may already have
            // been armed.
            _log.Error($"Error while trying to download the url: {msg.RepositoryUrl}. Message - {ex.Message}");

            var errorMessage = $"Download canceled. Invalid download request: Details: {msg.Guid} - {msg.RepositoryUrl}";
            var downloadFailure = new DownloadFailure(msg.Guid, 0, errorMessage, msg.RepositoryUrl, DownloadErrorCode.CONNECTION_FAILURE);
            _requestor.Tell(downloadFailure);
            SetReceiveTimeout(null);
            return;
        }

        // Reached only after the try path completes.
        Become(Downloading);
    }

    private void HandleDownloadCompleted(DownloadCompleted msg)
    {
        // Here we disable the receive timeout, since the job is done
        SetReceiveTimeout(null);

        Become(Ready);

        _requestor.Tell(msg);
    }

    private void HandleDownloadFailure(DownloadFailure msg)
    {
        // Here we disable the receive timeout, since the download was not succesfull
        SetReceiveTimeout(null);

        // Deletion runs on a thread-pool task so the actor can return to Ready and notify the
        // requester without waiting; PipeTo sends the task's completion back to this actor.
        Task.Run(() =>
        {
            if (!_fileSystem.Exists(msg.Target))
            {
                return;
            }

            try
            {
                _fileSystem.Delete(msg.Target);
            }
            catch (Exception ex)
            {
                _log.Error($"Error while trying to remove file after download failure: {msg.Target}. Message - {ex.Message}");
            }
        }).PipeTo(_self, _self);

        Become(Ready);

        _requestor.Tell(msg);
    }

    public void HandleResult(Result<DownloadStatus, Exception> result)
    {
        // An error result becomes an UNKNOWN_FAILURE using the stored guid and full target path.
        // It is routed through the actor itself so HandleDownloadFailure clears the timeout and
        // removes the file.
        if (!result.IsOk)
        {
            var errorMessage = $"{result.Error.Message} - {result.Error.InnerException}";
            _log.Error($"Unknown download error: {result.Error.Message} - {result.Error.InnerException}");
            var downloadFailure = new DownloadFailure(_guid, _progress, errorMessage, _fullTargetFileName, DownloadErrorCode.UNKNOWN_FAILURE);
            _self.Tell(downloadFailure);
            return;
        }

        // Only the status names "Success" and "Cancelled" are acted on; any other status leaves
        // the actor in Downloading.
        switch (result.Ok.Name)
        {
            case "Success":
            {
                // The file object is built from the stored folder and file name, not from anything
                // in the result.
                var downloadedFile = this._fileFactory.CreateFileFromPath(this._fullTargetFileName);
                var fileReceivedEvent = new DownloadCompleted(_guid, downloadedFile, null);
                _self.Tell(fileReceivedEvent);
                break;
            }
            // A cancellation is reported as TIMEOUT_FAILURE, matching the receive-timeout path
            // that sends CancelDownload.
            case "Cancelled":
                _log.Error($"Timeout for download expired");
                var errorMessage = $"Timeout for download expired";
                var timeoutExpiredEvent = new DownloadFailure(_guid, _progress, errorMessage, _fullTargetFileName, DownloadErrorCode.TIMEOUT_FAILURE);
                _self.Tell(timeoutExpiredEvent);
                break;
        }
    }
}
