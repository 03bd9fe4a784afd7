using Microsoft.Extensions.Options;
using SelreDor.UI.Akka.Configurations;
using Microsoft.Extensions.Logging;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.Repositories;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;
using System.Net.Http;
using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Repositories.Interfaces;

/// <summary>
/// Interface to implement new artifacts sources
/// </summary>
public interface ISource
{
    /// <summary>
    /// Static factory
    /// </summary>
    /// <param name="source"></param>
    /// <param name="httpClient"></param>
    /// <param name="releaseNotesOptions"></param>
    /// <param name="logger"></param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException"></exception>
    public static ISource GetSourceService(KeyValuePair<string, ArtifactSource> source, HttpClient httpClient, IOptions<ReleaseNotesOptions> releaseNotesOptions, ILogger<S3Bucket> logger)
    {
        // Only S3 sources are supported. Any other source type throws NotImplementedException when
        // the service is created. S3Bucket uses this pair when reading descriptions, but the group
        // key in listings comes from the pair passed to GetArtifactsStructureAsync.
        return source.Value.SourceType switch
        {
            AutoUpdateOptions.SourceType.S3 => new S3Bucket(httpClient, source, releaseNotesOptions, logger),
            _ => throw new NotImplementedException()
        };
    }

    /// <summary>
    /// Returns the updatabale artifacts
    /// </summary>
    /// <param name="autoUpdateOption"></param>
    /// <returns></returns>
    Task<IEnumerable<SourceArtifactIndex>> GetArtifactsStructureAsync(KeyValuePair<string, ArtifactSource> autoUpdateOption, CancellationToken cancellationToken = default);

    /// <summary>
    /// Obtains the artifact description
    /// </summary>
    /// <param name="artifactGroup"></param>
    /// <param name="absolutePath"></param>
    Task<(string artifactGroup, IArtifact artifact)> GetArtifactsDescriptionAsync(string artifactGroup, string absolutePath, CancellationToken cancellationToken = default);

    /// <summary>
    /// Serializes the artifact description from the given HTTP content
    /// </summary>
    /// <param name="httpContent"></param>
    /// <param name="absolutePath"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<IArtifact?> SerializeArtifactAsync(HttpContent httpContent, string absolutePath, CancellationToken cancellationToken = default);
}
