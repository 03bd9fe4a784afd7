/*
 * Extracts compressed files and checks their metadata before reporting back. An ExtractFile is
 * extracted into a folder named after the file under the destination directory. A ValidateMetadata
 * request is then published on the "ValidateMetadata" topic, and the actor blocks up to thirty
 * seconds for the reply. The sender receives an ExtractedFile carrying either ExtractionCompleted
 * with the extract path or ExtractionFailed with an error code. When an exception during an
 * ExtractFile restarts the actor, PreRestart turns it into a failure reply.
 */
using Akka.Actor;
using Akka.Cluster.Tools.PublishSubscribe;
using Akka.Logger.Serilog;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.LogHandler;
using InstallationDomain.Akka.FileSystem.File;
using InstallationDomain.Akka.Messages.Commands;
using InstallationDomain.Akka.Messages.Events;

namespace InstallationDomain.Akka.Actors;

/// <summary>
/// Behavior to control and answer to file compressing and decompressing
/// </summary>
public class CompressedFileActor : ReceiveActor
{
    public const string Name = "CompressedFileActor";
    private readonly ILogging _log;
    private readonly IActorRef _mediator;
    private readonly FileFactory _fileFactory;

    public CompressedFileActor(FileFactory fileFactory)
    {
        _fileFactory = fileFactory.ThrowIfNull(nameof(fileFactory));
        _log = new Logging(Name, Context.GetLogger<SerilogLoggingAdapter>());
        _mediator = DistributedPubSub.Get(Context.System).Mediator;
        Become(Ready);
    }

    public static Props CreateProps()
    {
        return global::Akka.Actor.Props.Create<CompressedFileActor>(new FileFactory());
    }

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

    protected override void PreRestart(Exception reason, object message)
    {
        // Runs when an exception during handling restarts the actor; only ExtractFile failures get
        // a reply, with the generic PROTECTED_CORRUPTED_UNKNOWN code, so the requester is not left
        // waiting.
        if (message is ExtractFile commandFileExtraction)
        {
            _log.Error("Extracting file operation failed for file " + commandFileExtraction.File.Path +  ". Message - " + reason.Message);
            Sender.Tell(new ExtractedFile(new ExtractionFailed(commandFileExtraction.File, ExtractionErrorCode.PROTECTED_CORRUPTED_UNKNOWN)));
        }
        base.PreRestart(reason, message);
    }
    private void Ready()
    {
        ReceiveAsync<ExtractFile>(async msg => {
            _log.Info(nameof(ExtractFile), $"Guid: {msg.Guid} - File: {msg.File.Path} - DestinationDirectory: {msg.DestinationDirectory} - PackageName: {msg.PackageName} ");
            // Runs synchronously; an exception thrown here fails the message, which under a
            // restarting supervisor leads to PreRestart.
            HandleExtractFile(msg);
        });
    }

    private void HandleExtractFile(ExtractFile msg)
    {
        // For example, File.Path "C:\in\pkg.zip" with DestinationDirectory "D:\out" gives
        // "D:\out\pkg".
        var extractPath = Path.Combine(msg.DestinationDirectory, Path.GetFileNameWithoutExtension(msg.File.Path));
        _fileFactory.NewCompressedFile(msg.File).Extract(extractPath);
        var validatedMetadata = AreFilesValidAsync(extractPath, msg.PackageName);
        if (validatedMetadata.Info.IsError)
        {
            _log.Warning("Metadata files are invalid.");
            // The validation error code is cast directly to ExtractionErrorCode, so both sides
            // must keep the same numeric values.
            Sender.Tell(new ExtractedFile(new ExtractionFailed(msg.File, (ExtractionErrorCode)validatedMetadata.Info.Error.ErrorCode)));
            return;
        }
        Sender.Tell(new ExtractedFile(new ExtractionCompleted(msg.File, msg.Guid, extractPath)));
        _log.Info($"Metadata extraction command executed: {msg}");
    }

    public ValidatedMetadata AreFilesValidAsync(string extractPath, string packageName)
    {
        // Asking the mediator with a Publish delivers the request to a topic subscriber, whose
        // ValidatedMetadata reply completes the Ask; no reply within thirty seconds throws and
        // fails the message.
        return _mediator.Ask<ValidatedMetadata>(new Publish("ValidateMetadata", new ValidateMetadata(extractPath, packageName)), TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
    }
}
