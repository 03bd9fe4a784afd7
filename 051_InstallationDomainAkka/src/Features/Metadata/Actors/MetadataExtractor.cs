/*
 * Extracts a compressed package into a per-package folder and reports the outcome to whoever
 * asked. Each ExtractMetadata request is handled on its own, with no state kept between messages.
 * The request first unpacks the archive through the compressed-file factory, then checks the
 * unpacked folder with the metadata mapper, and finally answers with a MetadataExtracted event. If
 * handling throws and the actor is restarted, PreRestart still sends the requester a
 * MetadataExtracted carrying a failure status.
 */
using Akka.Actor;
using Akka.Event;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Metadata.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Services.Contract;
using System;
using System.IO;

namespace InstallationDomain.Akka.Features.Metadata.Actors;

public sealed class MetadataExtractor : ReceiveActor
{
    public const string Name = nameof(MetadataExtractor);

    private readonly ILoggingAdapter _log;
    private readonly ICompressedFileFactory _compressedFileFactory;
    private readonly IMetadataMapper _metadataMapper;

    public MetadataExtractor(
        ICompressedFileFactory compressedFileFactory, 
        IMetadataMapper metadataMapper)
    {
        ArgumentNullException.ThrowIfNull(compressedFileFactory);
        ArgumentNullException.ThrowIfNull(metadataMapper);

        _compressedFileFactory = compressedFileFactory;
        _metadataMapper = metadataMapper;
        
        _log = Context.GetLogger();
        
        Receive<ExtractMetadata>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            
            // The archive is unpacked into a subfolder named after the archive without its
            // extension. For example, "/tmp/out" and "/pkgs/app.zip" give "/tmp/out/app".
            var destinationDirectory = Path.Combine(
                msg.DestinationDirectory,
                Path.GetFileNameWithoutExtension(msg.FullFilePath));
            
            var file = _compressedFileFactory.New(msg.FullFilePath);
            
            // A failed extraction is reported as protected or corrupted, and the metadata check is
            // skipped.
            if (!file.TryExtract(destinationDirectory))
            {
                var extractNotSuccessed = new MetadataExtracted(
                    msg.CorrelationId,
                    destinationDirectory,
                    msg.ComponentName,
                    ExtractionStatus.PROTECTED_OR_CORRUPTED);
                
                Sender.Tell(extractNotSuccessed);
                
                return;
            }

            var metadataStatus = _metadataMapper.ValidateMetadataRepository(msg.CorrelationId, destinationDirectory);

            // An invalid repository is only logged here. The reply below still goes out, carrying
            // the mapper's status converted to ExtractionStatus.
            if (!metadataStatus.Success)
                _log.Warning("Metadata repository is invalid.");
            
            var metadataExtracted = new MetadataExtracted(
                msg.CorrelationId,
                destinationDirectory,
                msg.ComponentName,
                (ExtractionStatus)metadataStatus);

            Sender.Tell(metadataExtracted);
        });
    }
    
    public static Props CreateProps(ICompressedFileFactory compressedFileFactory, IMetadataMapper metadataMapper) => 
        Props.Create<MetadataExtractor>(compressedFileFactory, metadataMapper);
    
    /// <summary>
    /// Runs when handling a message threw and the actor is being restarted, so the requester still
    /// gets an answer instead of waiting. A NotSupportedException maps to
    /// NO_COMPRESSED_FILE_SUPPORTED and any other exception maps to UNKNOWN. The reply carries the
    /// request's own DestinationDirectory, not the per-archive subfolder.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        if (message is ExtractMetadata msg)
        {
            var status = ExtractionStatus.UNKNOWN;
            
            if (reason is NotSupportedException)
            {
                status = ExtractionStatus.NO_COMPRESSED_FILE_SUPPORTED;
            }
            
            var metadataExtracted = new MetadataExtracted(
                msg.CorrelationId,
                msg.DestinationDirectory,
                msg.ComponentName,
                status);
            
            Sender.Tell(metadataExtracted);
        }
        
        base.PreRestart(reason, message);
    }
}
