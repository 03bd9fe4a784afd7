/*
 * Adapts the Scoop manifest actor to the IMetadataMapper contract by sending each request to that
 * actor with Ask and blocking until a reply or timeout. Component keys are first translated to
 * manifest field names, and the reply's dictionary is reduced to one string. Validation replies
 * carry a Scoop status that is folded into the domain's MetadataValidationStatus. MetadataOptions
 * supplies two timeouts, one for value lookups and one shared by both validations. Exceptions from
 * the Ask or from reading its reply are caught and turned into default values.
 */
namespace InstallationDomain.Akka.Scoop.Services;

using global::Akka.Actor;
using global::Akka.Hosting;

using Ixdalin.Foundation;
using Ixdalin.Scoop.Akka.Features.Manifest;
using Ixdalin.Scoop.Akka.Features.Manifest.Actors;
using Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;
using Ixdalin.Scoop.Akka.Features.Manifest.Messages.Events;

using InstallationDomain.Akka.Features.Metadata;
using InstallationDomain.Akka.Features.Metadata.Configurations;
using InstallationDomain.Akka.Services.Contract;

using Microsoft.Extensions.Options;

/// <summary>
/// Manifest Mapper class
/// </summary>
public sealed class ManifestMapper : IMetadataMapper
{
    private readonly TimeSpan _infoTimeoutAsk;
    private readonly TimeSpan _validationTimeoutAsk;
    /// <summary>
    /// Resolved once in the constructor and shared by all three queries.
    /// </summary>
    private readonly ICanTell _manifestMapper;

    /// <summary>
    /// This is the constructor
    /// </summary>
    /// <param name="infoActor">Is a mapper</param>
    public ManifestMapper(IOptions<MetadataOptions> metadataOptions, IRequiredActor<ScoopManifestMapper> infoActor)
    {
        this._infoTimeoutAsk = metadataOptions.Value.InfoTimeout;
        this._validationTimeoutAsk = metadataOptions.Value.ValidationTimeout;
        // Blocks construction until the required actor is available; with the scoped registration
        // this runs once per scope.
        this._manifestMapper = infoActor.GetAsync().GetAwaiter().GetResult();
    }


    /// <inheritdoc />
    public string GetMetadataValue(Guid correlationId, string componentName, string componentKey, string repositoryPath = "")
    {
        // Unknown keys return null and short-circuit to an empty string without contacting the
        // actor, e.g. "Foo" gives "".
        string? manifestKey = this.ConvertToManifestKey(componentKey);

        if (manifestKey is null)
            return string.Empty;

        // The actor is asked for just the one translated key, wrapped in a single-element
        // collection.
        MapManifestInfo scoopManifestInfo = new(correlationId, componentName, [manifestKey], repositoryPath);
        try
        {
            // Blocks the calling thread until MappedManifestInfo arrives or the info timeout
            // elapses.
            MappedManifestInfo result = this._manifestMapper.Ask<MappedManifestInfo>(scoopManifestInfo, this._infoTimeoutAsk).GetAwaiter().GetResult();
            return GetManifestKeyValue(result.Outcome, manifestKey).ValueOrDefault();
        }
        catch (Exception)
        {
            // Any failure, timeout included, yields the same value as a missing key, so callers
            // cannot tell the two apart.
            return Opt.None<string>().ValueOrDefault();
        }
    }

    /// <inheritdoc />
    public MetadataValidationStatus ValidateMetadata(Guid correlationId, string componentName, string repositoryPath = "")
    {
        ValidateManifest validateCommand = new(correlationId, componentName, repositoryPath);

        try
        {
            // Blocks until the reply arrives or the validation timeout elapses.
            ManifestValidated result = this._manifestMapper.Ask<ManifestValidated>(validateCommand, this._validationTimeoutAsk).GetAwaiter().GetResult();
            return this.MapToMetadataValidationStatus(result.Status);
        }
        catch (AskTimeoutException)
        {
            // Caught before the general handler so a timeout maps to TIMEOUT instead of UNKNOWN.
            return MetadataValidationStatus.TIMEOUT;
        }
        catch (Exception)
        {
            return MetadataValidationStatus.UNKNOWN;
        }
    }

     /// <inheritdoc />
     public MetadataValidationStatus ValidateMetadataRepository(Guid correlationId, string repositoryPath = "")
    {
        ValidateManifestsRepository validateCommand = new(correlationId, repositoryPath);

        try
        {
            // Uses the same validation timeout as single-manifest validation, and its reply
            // carries a bucket status.
            ManifestsRepositoryValidated result = this._manifestMapper.Ask<ManifestsRepositoryValidated>(validateCommand, this._validationTimeoutAsk).GetAwaiter().GetResult();
            return this.MapToMetadataValidationStatus(result.Status);
        }
        catch (AskTimeoutException)
        {
            return MetadataValidationStatus.TIMEOUT;
        }
        catch (Exception)
        {
            return MetadataValidationStatus.UNKNOWN;
        }
    }

    /// <summary>
    /// An error outcome or absent key gives None; a string is returned as is; a string array gives
    /// its first element (["a","b"] gives "a", an empty array gives None); any other type gives
    /// None.
    /// </summary>
    private static Opt<string> GetManifestKeyValue(Result<IReadOnlyDictionary<string, object>, Exception> result, string key)
    {
        if (result.IsError)
            return Opt.None<string>();

        if (!result.Ok.TryGetValue(key, out object? value))
            return Opt.None<string>();

        return value switch
        {
            string textValue => textValue,
            string[] arrayValue => arrayValue.Length == 0
                      ? Opt.None<string>()
                      : Opt.Some(arrayValue.First()),
            _ => Opt.None<string>()
        };
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "version" returns null.
    /// </summary>
    private string? ConvertToManifestKey(string componentKey) => componentKey switch
    {
        "CliExecutable" => "bin",
        "Version" => "version",
        "PreInstallDepends" => "pre-install-dependencies",
        "PostInstallDepends" => "post-install-dependencies",
        "Reboot" => "reboot",
        "DisplayName" => "description",
        "Url" => "url",
        "Hash" => "hash",
        _ => null,
    };

    /// <summary>
    /// Compares by Name, so several Scoop statuses collapse into one domain status:
    /// PATH_DONT_EXISTS, EMPTY and NOT_FOUNDED all become METADATA_MISSING, and an unlisted name
    /// becomes UNKNOWN.
    /// </summary>
    private MetadataValidationStatus MapToMetadataValidationStatus(ScoopManifestStatus status) => status.Name switch
    {
        nameof(ScoopManifestStatus.UNKNOWN) => MetadataValidationStatus.UNKNOWN,
        nameof(ScoopManifestStatus.FOUNDED) => MetadataValidationStatus.SUCCESS,
        nameof(ScoopManifestStatus.PATH_DONT_EXISTS) => MetadataValidationStatus.METADATA_MISSING,
        nameof(ScoopManifestStatus.EMPTY) => MetadataValidationStatus.METADATA_MISSING,
        nameof(ScoopManifestStatus.CONTENT_CORRUPTED) => MetadataValidationStatus.CORRUPTED,
        nameof(ScoopManifestStatus.NOT_FOUNDED) => MetadataValidationStatus.METADATA_MISSING,
        nameof(ScoopManifestStatus.WRONG_FORMAT) => MetadataValidationStatus.CORRUPTED,
        _ => MetadataValidationStatus.UNKNOWN
    };

    /// <summary>
    /// Overload chosen by the bucket status type of a repository reply; OK becomes SUCCESS and any
    /// unlisted name becomes UNKNOWN.
    /// </summary>
    private MetadataValidationStatus MapToMetadataValidationStatus(ScoopBucketStatus status) => status.Name switch
    {
        nameof(ScoopBucketStatus.UNKNOWN) => MetadataValidationStatus.UNKNOWN,
        nameof(ScoopBucketStatus.OK) => MetadataValidationStatus.SUCCESS,
        nameof(ScoopBucketStatus.PATH_DONT_EXISTS) => MetadataValidationStatus.METADATA_MISSING,
        nameof(ScoopBucketStatus.EMPTY) => MetadataValidationStatus.METADATA_MISSING,
        nameof(ScoopBucketStatus.CONTENT_CORRUPTED) => MetadataValidationStatus.CORRUPTED,
        _ => MetadataValidationStatus.UNKNOWN
    };
}
