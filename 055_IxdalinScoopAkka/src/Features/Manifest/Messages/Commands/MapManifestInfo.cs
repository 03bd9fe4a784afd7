/*
 * Command asking the mapper for the values of the given keys in an app's manifest. The constructor
 * throws ArgumentNullException for a null or whitespace app name and for null keys. An empty key
 * list is accepted, and a null or empty repository path selects the local bucket.
 */
using Ixdalin.Scoop.Akka.Messages.Contract;
using System;
using System.Collections.Generic;


namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;

public record MapManifestInfo : MessageIdentifiable<Guid>
{
    private readonly IEnumerable<string> _keys;
    private readonly string _appName;
    private readonly string _repositoryPath;

    public MapManifestInfo(Guid correlationId, string appName, IEnumerable<string> keys, string repositoryPath)
        : base(correlationId) {

        ArgumentNullException.ThrowIfNull(appName);
        ArgumentNullException.ThrowIfNull(keys);

        if (string.IsNullOrWhiteSpace(appName)) throw new ArgumentNullException(nameof(appName));

        _appName = appName;
        _keys = keys;
        _repositoryPath = repositoryPath;
    }

    public IEnumerable<string> Keys => _keys;
    public string AppName => _appName;
    public string RepositoryPath => _repositoryPath;
}
