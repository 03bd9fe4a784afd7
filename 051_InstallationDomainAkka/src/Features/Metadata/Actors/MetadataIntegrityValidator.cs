/*
 * Checks the signatures of all files in a metadata folder by asking the security manager actor
 * about each file and collecting the answers. The actor switches between two behaviours. In Ready
 * it accepts a ValidateMetadataIntegrity request, records the requester, correlation id and
 * certificate in fields, and sends one signature command per file. In Validating it gathers one
 * result per file path until every file is answered, replies with the path-to-validity map and
 * returns to Ready. Because those fields hold one run at a time, a new request is only handled
 * once the current run has finished.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using SelreDor.Security.Akka.Actors.Contracts;
using Akka.Event;
using Akka.Hosting;
using InstallationDomain.Akka.Extensions;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Features.Metadata.Messages.Commands;
using InstallationDomain.Akka.Features.Metadata.Messages.Events;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SelreDor.Security.Akka.Actors;
using static SelreDor.Security.Akka.Features.Hash.Enums;

namespace InstallationDomain.Akka.Features.Metadata.Actors;

/// <summary>
/// Actor responsible for validate the integrity of all metadata files signing from the communication channel.
/// </summary>
public class MetadataIntegrityValidator : ReceiveActor
{
    public const string Name = nameof(MetadataIntegrityValidator);

    private readonly ILoggingAdapter _log;
    private readonly Features.Metadata.Configurations.MetadataOptions _options;
    private readonly IActorRef _securityManager;
    private readonly IDirectory _directoryAccess;

    private IActorRef _sender;
    private Guid _operationId;
    private X509Certificate2 _certificate;
    private HashSet<string> _files;
    private Dictionary<string,bool> _results;
    
    public MetadataIntegrityValidator(
        Features.Metadata.Configurations.MetadataOptions options, 
        IRequiredActor<ISecurityManager> securityManager, 
        IDirectory directoryAccess)
    {
        ArgumentNullException.ThrowIfNull(options);
        ArgumentNullException.ThrowIfNull(securityManager);
        ArgumentNullException.ThrowIfNull(directoryAccess);
        
        _options = options;
        // Blocks the constructor until the security manager actor reference is resolved.
        _securityManager = securityManager.GetAsync().GetAwaiter().GetResult();
        _directoryAccess = directoryAccess;
        
        _log = Context.GetLogger();
        
        Become(Ready);
    }

    /// <summary>
    /// Props are built through Akka dependency injection. The security manager is supplied by the
    /// container, while options and directory access are passed explicitly.
    /// </summary>
    public static Props CreateProps(Features.Metadata.Configurations.MetadataOptions options, IDirectory directoryAccess) =>
        DependencyResolver
            .For(Context.System)
            .Props<MetadataIntegrityValidator>(options, directoryAccess);

    /// <summary>
    /// If processing a request throws, for example when no matching certificate is found, the
    /// requester is sent a MetadataIntegrityValidated carrying the exception before the actor
    /// restarts.
    /// </summary>
    protected override void PreRestart(Exception reason, object message)
    {
        _log.Error(reason, "Restarting Actor");
        
        if (message is ValidateMetadataIntegrity msg)
        {
            var metadataIntegrityValidated = new MetadataIntegrityValidated(msg.CorrelationId, reason);
            
            Sender.Tell(metadataIntegrityValidated);
        }

        base.PreRestart(reason, message);
    }

    private void Ready()
    {
        Receive<ValidateMetadataIntegrity>(msg =>
        {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            _sender = Sender;
            _operationId = msg.CorrelationId;
            
            _certificate = GetCertificate();
        
            _files = new HashSet<string>();
            _results = new Dictionary<string, bool>();
        
            // Every file in the source directory is checked except those whose name ends with
            // "PackageDisplayInfo.json".
            var files = _directoryAccess.GetFiles(msg.SourceDirectory).Where(file => !file.EndsWith("PackageDisplayInfo.json"));
        
            // An empty folder is answered at once with an empty result map, and the actor stays in
            // Ready.
            if(!files.Any())
            {
                _log.Warning("No Files Founded");
            
                var integrityValidated = new MetadataIntegrityValidated(
                    msg.CorrelationId,
                    ImmutableDictionary<string,bool>.Empty);
            
                _sender.Tell(integrityValidated);
            
                return;
            }
        
            // The actor switches to Validating before sending the commands, so every
            // SignatureValidatedEvent is handled by the Validating behaviour. While a run is in
            // progress, further ValidateMetadataIntegrity messages have no handler.
            Become(Validating);

            foreach (var file in files)
            {
                var message = new ValidateSignatureCommand(msg.CorrelationId, _certificate, HashEncode.BASE64, file, HashAlgorithmName.SHA256);

                // _files is a set, so the completion check compares against the number of distinct
                // paths.
                _files.Add(file);
            
                _securityManager.Tell(message);
            }
        });
    }

    private void Validating()
    {
        Receive<SignatureValidatedEvent>(msg =>
        {
            _log.Info($"SignatureValidatedEvent", $"RequesterId: {msg.CorrelationId} - IsValidSignature: {msg.Success}");
            
            // Stops the actor that sent this result.
            Context.Stop(Sender);

            // A repeated result for an already answered path is ignored, so it cannot make the
            // counts match early.
            if (_results.ContainsKey(msg.Reference.FilePath))
                return;
            
            _results.Add(msg.Reference.FilePath, msg.Success);
        
            // The run completes only when every requested file has a result. For example, with
            // three files the reply is sent on the third distinct path, and that reply includes
            // failed signatures as false entries.
            if (!_files.Count.Equals(_results.Count))
                return;
        
            var integrityValidatedEvent = new MetadataIntegrityValidated(
                _operationId,
                _results.AsReadOnly());
        
            _sender.Tell(integrityValidatedEvent);

            Become(Ready);
        });
    }
    
    /// <summary>
    /// Takes the first certificate in the local machine Root store whose subject name matches the
    /// configured one, with invalid certificates also allowed. Indexing [0] throws when nothing
    /// matches.
    /// </summary>
    private X509Certificate2 GetCertificate()
    {
        var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        
        store.Open(OpenFlags.ReadOnly);
        
        return store.Certificates
            .Find(X509FindType.FindBySubjectName, _options.Security.Certificate.SubjectName, false)[0];
    }
}
