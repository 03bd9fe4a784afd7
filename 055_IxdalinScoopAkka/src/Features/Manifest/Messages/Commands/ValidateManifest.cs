/*
 * Command asking the mapper whether an app's manifest file exists in a bucket. A null or
 * whitespace app name throws ArgumentNullException. The repository path is not checked, and an
 * empty one selects the local bucket.
 */
using Ixdalin.Scoop.Akka.Messages.Contract;
using System;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;

public record ValidateManifest : MessageIdentifiable<Guid>
{
    private readonly string _appName;
    private readonly string _repositoryPath;

    public ValidateManifest(Guid correlationId, string appName, string repositoryPath)
        : base(correlationId) {

        ArgumentNullException.ThrowIfNull(appName, nameof(appName));

        if (string.IsNullOrWhiteSpace(appName)) throw new ArgumentNullException(nameof(appName));

        _appName = appName;
        _repositoryPath = repositoryPath;
    }

    public string AppName => _appName;
    public string RepositoryPath => _repositoryPath;
}
