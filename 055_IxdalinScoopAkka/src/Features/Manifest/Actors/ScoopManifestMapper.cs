/*
 * Actor that answers three kinds of manifest request, each with a single reply to the sender that
 * carries the request's correlation id. A request with a null or empty repository path falls back
 * to the local bucket path, which is resolved once at construction from the configured BucketPath.
 * Mapping reads an app's JSON manifest and extracts the requested keys. Manifest validation checks
 * the bucket and then the app's file, while repository validation checks only the bucket. If a
 * handler throws, PreRestart sends a failure reply for that message before the actor restarts.
 */
using Akka.Actor;
using Akka.Event;
using Ixdalin.Foundation;
using Ixdalin.Foundation.Collections.Generic;
using Ixdalin.Scoop.Akka.Extensions;
using Ixdalin.Scoop.Akka.Features.Manifest.Configurations;
using Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Manifest.Messages.Events;
using Ixdalin.Scoop.Akka.Features.Manifest.Services.Contract;
using Ixdalin.Scoop.Akka.Services.Contract;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Actors;

public class ScoopManifestMapper : ReceiveActor
{
    public const string Name = "ScoopManifestMapper";

    private readonly ILoggingAdapter _log;
    private readonly ScoopOptions _options;
    private readonly IManifestsRepository _manifestsRepository;
    private readonly IManifestHandler<ScoopManifestStatus> _manifestFileHandler;
    /// <summary>
    /// Resolved through the repository when the actor is constructed, so each restart resolves it
    /// again.
    /// </summary>
    private readonly string _localBucketPath;

    public ScoopManifestMapper(
        IOptions<ScoopOptions> options,
        IManifestsRepository manifestsRepository,
        IManifestHandler<ScoopManifestStatus> manifestFileHandler) {

        // Only options.Value is checked, so a null options wrapper itself fails on dereference
        // rather than here.
        ArgumentNullException.ThrowIfNull(options.Value);
        ArgumentNullException.ThrowIfNull(manifestsRepository);
        ArgumentNullException.ThrowIfNull(manifestFileHandler);

        _options = options.Value;
        _manifestsRepository = manifestsRepository;
        _manifestFileHandler = manifestFileHandler;
        _log = Context.GetLogger();
        _localBucketPath = _manifestsRepository.GetLocalManifestPath(_options.BucketPath);


        Receive<MapManifestInfo>(msg => {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            msg.Keys.ForEach(key => { _log.Debug($"Key: {key}"); });

            string bucketPath = GetBucketPath(msg.RepositoryPath);

            // For a bucket "C:\b" and AppName "git" this gives "C:\b\git.json".
            string appManifestPath = $"{bucketPath}\\{msg.AppName}.json";

            // Try to get the manifest file
            Opt<JObject> jsonData = _manifestFileHandler.GetManifestJsonData(appManifestPath, out ScoopManifestStatus status);

            // When no JSON is found, the status description becomes the exception in an error
            // reply, and key mapping is skipped.
            if (jsonData.IsNone) {
                _log.Error(status.Description);
                MappedManifestInfo error = new MappedManifestInfo(msg.CorrelationId, msg.AppName, bucketPath, new Exception(status.Description));
                Sender.Tell(error);
                return;
            }

            var jobject = jsonData.ValueOrDefault()!;
            _log.Debug($"Manifest file found: {appManifestPath}.");
            // The null-forgiving operator only silences the compiler, because a null result still
            // marks a failed mapping and is tested next.
            IDictionary<string, object> properties = _manifestFileHandler.MapManifestDataKeysValues(jobject, msg.Keys, out string resultMessage)!;

            if (properties is null) {
                _log.Error(resultMessage);
                MappedManifestInfo error = new MappedManifestInfo(msg.CorrelationId, msg.AppName, bucketPath, new Exception(resultMessage));
                Sender.Tell(error);
                return;
            }

            // AsReadOnly wraps the mapped dictionary so that the reply exposes an
            // IReadOnlyDictionary.
            MappedManifestInfo result = new MappedManifestInfo(msg.CorrelationId, msg.AppName, bucketPath, properties.AsReadOnly());
            Sender.Tell(result);
        });

        Receive<ValidateManifest>(msg => {
            _log.ReceiveMessageInfo(Name, msg, Sender);

            string bucketPath = GetBucketPath(msg.RepositoryPath);

            ScoopBucketStatus repositoryStatus = _manifestsRepository.ValidateManifestBucket(bucketPath);

            // If the bucket is invalid, its status is cast to a manifest status and sent back, and
            // the app's file is never checked.
            if (!repositoryStatus.Success) {
                ManifestValidated result = new ManifestValidated(msg.CorrelationId, msg.AppName, bucketPath, (ScoopManifestStatus)repositoryStatus);
                Sender.Tell(result);
                return;
            }

            string appManifestPath = $"{bucketPath}\\{msg.AppName}.json";

            // Try to get the manifest file
            ScoopManifestStatus status = _manifestFileHandler.ComponentManifestExists(appManifestPath);

            ManifestValidated manifestResult = new ManifestValidated(msg.CorrelationId, msg.AppName, bucketPath, status);
            Sender.Tell(manifestResult);
        });
        Receive<ValidateManifestsRepository>(msg => {
            _log.ReceiveMessageInfo(Name, msg, Sender);
            string bucketPath = GetBucketPath(msg.RepositoryPath);
            ScoopBucketStatus repositoryStatus = _manifestsRepository.ValidateManifestBucket(bucketPath);
            ManifestsRepositoryValidated manifestResult = new ManifestsRepositoryValidated(msg.CorrelationId, bucketPath, repositoryStatus);
            Sender.Tell(manifestResult);
        });
    }

    public static Props CreateProps(
        IOptions<ScoopOptions> options,
        IManifestsRepository manifestsRepository,
        IManifestHandler<ScoopManifestStatus> manifestFileHandler) {
        return Props.Create<ScoopManifestMapper>(options, manifestsRepository, manifestFileHandler);
    }

    /// <summary>
    /// Replies for the failing message so the requester is not left waiting. Mapping requests get
    /// the exception as their error, while the two validations get an UNKNOWN status. Any other
    /// message gets no reply. These replies use the message's raw RepositoryPath, not the resolved
    /// fallback.
    /// </summary>
    protected override void PreRestart(Exception? cause, object? message) {
        switch (message) {
            case MapManifestInfo mapManifestInfo:
                MappedManifestInfo error = new MappedManifestInfo(mapManifestInfo.CorrelationId, mapManifestInfo.AppName!, mapManifestInfo.RepositoryPath, cause);
                Sender.Tell(error);
                break;
            case ValidateManifest validateManifest:
                ManifestValidated manifestValidated = new ManifestValidated(validateManifest.CorrelationId, validateManifest.AppName, validateManifest.RepositoryPath, ScoopManifestStatus.UNKNOWN);
                Sender.Tell(manifestValidated);
                break;
            case ValidateManifestsRepository validateManifestsRepository:
                ManifestsRepositoryValidated manifestsRepositoryValidated = new ManifestsRepositoryValidated(validateManifestsRepository.CorrelationId, validateManifestsRepository.RepositoryPath, ScoopBucketStatus.UNKNOWN);
                Sender.Tell(manifestsRepositoryValidated);
                break;
        }
        base.PreRestart(cause, message);
    }

    /// <summary>
    /// A null or empty argument, such as "", returns _localBucketPath, while any other value is
    /// returned unchanged.
    /// </summary>
    private string GetBucketPath(string bucketPath) {
        if (!bucketPath.IsNullOrEmpty()) return bucketPath;

        return _localBucketPath;
    }
}
