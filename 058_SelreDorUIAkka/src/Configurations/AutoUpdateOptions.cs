using System.Text.Json.Serialization;
using JetBrains.Annotations;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities;

namespace SelreDor.UI.Akka.Configurations;

#pragma warning disable IDE0056 // Use index operator
#pragma warning disable IDE0057 // Use range operator

/// <summary>
/// Bound from the "AutoUpdate" section. Individual sources are looked up by their key through
/// GetSource.
/// </summary>
[PublicAPI]
public class AutoUpdateOptions
{
    public const string Options = "AutoUpdate";

    /// <summary>
    /// Directory will be created on the fly, if it does not exist already.
    /// </summary>
    public required string Path { get; set; }

    public required TimeSpan Pooling { get; set; }

    public required IDictionary<string, ArtifactSource> ArtifactSources { get; set; }

    public record ArtifactSource
    {
        public required SourceType SourceType { get; set; }

        /// <summary>
        /// DescriptionFileName and TypeOf throw NotImplementedException for None, so each source
        /// must name OperationModes or Packages.
        /// </summary>
        public required ArtifactType ArtifactType { get; set; }

        public required Uri Url { get; set; }

        public required IDictionary<string, ArtifactFilter> ArtifactFilters { get; set; }

        /// <summary>
        ///     Description file name which will be downloaded
        ///     by AutoUpder to retrieve basic artifact metadata
        /// </summary>
        [JsonIgnore]
        public string DescriptionFileName =>
            ArtifactType switch
            {
                ArtifactType.OperationModes => LazyOperationModeDescription.DescriptionFileName,
                ArtifactType.Packages => LazyPackageDescription.DescriptionFileName,
                _ => throw new NotImplementedException(),
            };

        /// <summary>
        /// Maps ArtifactType to actual type
        /// that is usefull for <see cref="AutoUpdateOptions" /> to return type of a <see cref="ArtifactType"/>.
        /// </summary>
        [JsonIgnore]
        public Type TypeOf => ArtifactType switch
        {
            ArtifactType.OperationModes => typeof(LazyOperationModeDescription),
            ArtifactType.Packages => typeof(LazyPackageDescription),
            _ => throw new NotImplementedException(),
        };
    }

    public record ArtifactFilter
    {
        public required string Name { get; set; }

        /// <summary>
        ///     For V1 per defined regimes
        ///     AutoUpdater is able to download
        ///     only one sub category, but in V2
        ///     it will support up to 3 sub categories.
        /// </summary>
        public required IDictionary<string, ArtifactTypeSubCategory> SubCategoryFilters { get; set; }
    }

    public enum SourceType
    {
        None = 0,

        /// <summary>
        /// Adapter for amazon S3
            /// </summary>
        S3 = 1,
    }

    public enum ArtifactType
    {
        /// <summary>
        /// None is 0, so a value absent from configuration stays None.
        /// </summary>
        None = 0,

        OperationModes = 1,

        Packages = 2,
    }

    public enum ArtifactTypeSubCategory
    {
        None = 0,

        GARTEVO = 1,

        VRM = 2,

        iSCSI = 3,
    }

    public required TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(50);

    /// <summary>
    /// Returns the key together with its source so callers keep the name. An unknown key throws
    /// KeyNotFoundException naming it.
    /// </summary>
    public KeyValuePair<string, ArtifactSource> GetSource(string key)
    {
        if (ArtifactSources.TryGetValue(key, out var source))
        {
            return new(key, source);
        }
        else
        {
            throw new KeyNotFoundException($"Source '{key}' not found in AutoUpdateOptions.");
        }
    }
}
