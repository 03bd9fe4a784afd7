/*
 * Reply to a mapping request that carries the app name, the bucket path and a result holding
 * either the mapped values or an exception.
 */
using Ixdalin.Scoop.Akka.Messages.Contract.Events;
using System.Collections.Generic;
using System;
using Ixdalin.Foundation;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Events;
public record MappedManifestInfo : MappedEventResult<Guid, IReadOnlyDictionary<string, object>, Exception> {
    private readonly string _appName;
    private readonly string _repositoryPath;

    /// <summary>
    /// The primary constructor rejects a null or whitespace app name with ArgumentNullException,
    /// including on error replies.
    /// </summary>
    public MappedManifestInfo(Guid correlationId, string appName, string repositoryPath, Result<IReadOnlyDictionary<string, object>, Exception> outcome)
        : base(correlationId, outcome) {

        ArgumentNullException.ThrowIfNull(appName);
        if (string.IsNullOrWhiteSpace(appName)) throw new ArgumentNullException(nameof(appName));

        _appName = appName;
        _repositoryPath = repositoryPath;
    }

    /// <summary>
    /// Wraps the values in Result.Ok, then chains to the primary constructor.
    /// </summary>
    public MappedManifestInfo(Guid correlationId, string appName, string repositoryPath, IReadOnlyDictionary<string, object> values)
        : this(correlationId, appName, repositoryPath, Result.Ok<IReadOnlyDictionary<string, object>>(values)) {
    }

    /// <summary>
    /// Wraps the exception in Result.Error, then chains to the primary constructor, so a failure
    /// reply still needs a valid app name.
    /// </summary>
    public MappedManifestInfo(Guid correlationId, string appName, string repositoryPath, Exception ex)
        : this(correlationId, appName, repositoryPath, Result.Error<IReadOnlyDictionary<string, object>>(ex)) {
    }

    public string AppName => _appName;
    public string RepositoryPath => _repositoryPath;
}
