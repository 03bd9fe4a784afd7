/*
 * Lists an S3 bucket's objects as XML from the HttpClient's base address, turns keys that name a
 * description file under a configured filter prefix into group and path index entries, and
 * downloads and deserializes each description. The parsed listing is kept in a field.
 * GetArtifactsStructureAsync always downloads it again and refreshes that field, while
 * SerializeArtifactAsync reuses it to hand every listed key to the artifact's nested package
 * lookup. The type to deserialize into comes from the source options' TypeOf.
 */
using Microsoft.Extensions.Options;
using System.Xml.Linq;
using SelreDor.UI.Akka.Configurations;
using Microsoft.Extensions.Logging;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;
using System.Net.Http.Json;
using System.Net.Http;
using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Repositories;

/// <summary>
/// Bucket private repository from Amazon Web Services
/// </summary>
/// <remarks>
/// see documentation: https://docs.aws.amazon.com/AmazonS3/latest/API/API_ListObjectsV2.html
/// </remarks>
public class S3Bucket(HttpClient HttpClient, KeyValuePair<string, ArtifactSource> ArtifactSource, IOptions<ReleaseNotesOptions> ReleaseNotesOptions, ILogger<S3Bucket> Logger) : Interfaces.ISource
{
    private readonly HttpClient _httpClient = HttpClient;
    private readonly KeyValuePair<string, ArtifactSource> _artifactSource = ArtifactSource;
    private readonly IOptions<ReleaseNotesOptions> _releaseNotesOptions = ReleaseNotesOptions;
    private readonly ILogger<S3Bucket> _logger = Logger;

    /// <summary>
    /// Contents and Key are matched as namespace-qualified names, so a lookup without this
    /// namespace would find no elements in the listing.
    /// </summary>
    private const string S3NAMESPACE = "http://s3.amazonaws.com/doc/2006-03-01/";
    private const string S3CONTENTS = "Contents";
    private const string S3KEY = "Key";
    
    /// <summary>
    /// S3 Structure retrieved from the bucket
    /// </summary>
    private XDocument? S3Structure;


    /// <summary>
    /// Returns the updatabale artifacts
    /// </summary>
    /// <param name="autoUpdateOption"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<IEnumerable<SourceArtifactIndex>> GetArtifactsStructureAsync(KeyValuePair<string, ArtifactSource> autoUpdateOption, CancellationToken cancellationToken = default)
    {
        // The local variable shadows the field. Forcing a remote fetch still refreshes the field,
        // which SerializeArtifactAsync reads later.
        var S3Structure = await GetS3StructureAsync(true, cancellationToken);

        // Example: key "ModeA/v1/OpModeDescription.json" with filter keys ["ModeA"] and
        // description file "OpModeDescription.json" yields group "ModeA". A key without the
        // description name, or matching no filter, gets an empty group and is dropped by
        // IsValidArtifact.
        return S3Structure
            .Descendants(XName.Get(S3CONTENTS, S3NAMESPACE))
            .Select(content => content.Element(XName.Get(S3KEY, S3NAMESPACE))?.Value)
            .Select(key => new SourceArtifactIndex(autoUpdateOption.Key, GetArtifactName(key, autoUpdateOption.Value.ArtifactFilters.Select(operationMode => operationMode.Key), autoUpdateOption.Value.DescriptionFileName), key))
            .Where(IsValidArtifact);
    }

    /// <summary>
    /// Obtains the artifact description
    /// </summary>
    /// <param name="artifactGroup"></param>
    /// <param name="absolutePath"></param>
    /// <returns></returns>
    public async Task<(string artifactGroup, IArtifact artifact)> GetArtifactsDescriptionAsync(string artifactGroup, string absolutePath, CancellationToken cancellationToken = default)
    {
        try
        {
            // absolutePath is resolved against the client's base address, and a non-success status
            // throws before any deserialization.
            var response = await _httpClient.GetAsync(absolutePath, cancellationToken);
            response.EnsureSuccessStatusCode();
            var artifact = await SerializeArtifactAsync(response.Content, absolutePath, cancellationToken);
            return (artifactGroup, artifact);
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and the bare rethrow keeps the original stack
            // trace for the caller.
            _logger.LogError("Error obtaining {absolutePath}: {ex}", absolutePath, ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Obtains the S3 file structure
    /// </summary>
    /// <param name="forceRemote">
    /// If true, obtains the file structure regardless of the local file structure value
    /// </param>
    /// <returns></returns>
    private async Task<XDocument> GetS3StructureAsync(bool forceRemote = false, CancellationToken cancellationToken = default)
    {
        // The cached listing is reused only when the caller does not force a refresh.
        if (!forceRemote && S3Structure is not null)
        {
            return S3Structure;
        }

        string content;
        try
        {
            // An empty request URI targets the base address itself, which returns the bucket
            // listing.
            var response = await _httpClient.GetAsync(string.Empty, cancellationToken);
            response.EnsureSuccessStatusCode();

            content = await response.Content.ReadAsStringAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error S3 structure: {ex}", ex.Message);
            throw;
        }

        S3Structure = XDocument.Parse(content);
        return S3Structure;
    }


    /// <summary>
    /// The description-file check is case-sensitive, but the prefix match ignores case. The first
    /// matching filter wins, so with overlapping keys such as "Mode" and "ModeA", the filter order
    /// decides the group.
    /// </summary>
    private static readonly Func<string, IEnumerable<string>?, string, string> GetArtifactName =
        (string fileName, IEnumerable<string>? artifactsFilter, string descriptionFile)
                =>
            {
                return
                    fileName.Contains(descriptionFile) is false
                        ? string.Empty
                        : artifactsFilter?.FirstOrDefault(artifact => fileName.StartsWith(artifact, StringComparison.InvariantCultureIgnoreCase)) ?? string.Empty;
                    ;
            };
    private static readonly Func<SourceArtifactIndex, bool> IsValidArtifact =
        (SourceArtifactIndex content) => !string.IsNullOrEmpty(content.Group) && !string.IsNullOrEmpty(content.AbsolutePath);


    public async Task<IArtifact?> SerializeArtifactAsync(HttpContent httpContent, string absolutePath, CancellationToken cancellationToken = default)
    {
        // The order of the chain matters: WithNestedPackages reads Directory, which is derived
        // from AbsolutePath, and ArtifactSource, so both must be set first. A null deserialization
        // result short-circuits the whole chain to null.
        return ((IArtifact?)await httpContent.ReadFromJsonAsync(_artifactSource.Value.TypeOf, cancellationToken: cancellationToken))
                                ?.WithAbsolutePath(absolutePath)
                                ?.WithArtifactSource(_artifactSource)
                                ?.WithNestedPackages(
                             (await GetS3StructureAsync(false, cancellationToken) ?? new XDocument())
                              .Descendants(XName.Get(S3CONTENTS, S3NAMESPACE))
                              .Select(content => content.Element(XName.Get(S3KEY, S3NAMESPACE))?.Value),
                             _releaseNotesOptions.Value.FilenamePrefix);
    }
}
