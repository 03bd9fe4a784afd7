/*
 * Represents a JSON package description as an IArtifact. AbsolutePath and ArtifactSource are
 * assigned afterwards, and the rest depends on them: Directory is derived from AbsolutePath, and
 * GetNestedArtifacts builds download pairs from the source key, the source Url and Directory.
 * WithNestedPackages must run before enumeration for release notes to be included.
 */
#pragma warning disable CS1591

using Newtonsoft.Json;
using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Entities;

public record LazyPackageDescription : IArtifact
{
    private const string DESCRIPTION_FILENAME = "PackageDescription.json";
    private string _releaseNotesFileName = string.Empty;
    public string Signature { get; set; }
    public required int DataSchemaNumber { get; set; }
    public required string[] SoftwareModuleTypes { get; set; }
    public required string PackageName { get; set; }
    public required Version PackageVersion { get; set; }
    public required IEnumerable<SoftwareComponent> SoftwareComponents { get; set; }
    public bool AutoInstall { get; set; }
    [JsonIgnore]
    public Version ArtifactVersion => PackageVersion;
    [JsonIgnore]
    public string AbsolutePath { get; set; }
    [JsonIgnore]
    public string Directory => AbsolutePath[..(AbsolutePath.LastIndexOf('/') + 1)];
    [JsonIgnore]
    public KeyValuePair<string, ArtifactSource> ArtifactSource { get; set; }
    [JsonIgnore]
    public static string DescriptionFileName => DESCRIPTION_FILENAME;

    public IArtifact WithNestedPackages(IEnumerable<string> packagesAbsolutePath,
        string? releaseNotesFilenamePrefix)
    {
        // A blank prefix leaves any earlier release notes match unchanged.
        if ((string.IsNullOrWhiteSpace(releaseNotesFilenamePrefix))) return this;
        // Picks the one path under this package's Directory that contains the prefix. No match
        // yields null, and more than one makes SingleOrDefault throw InvalidOperationException.
        _releaseNotesFileName = packagesAbsolutePath.SingleOrDefault(x =>
            x.StartsWith(Directory, StringComparison.OrdinalIgnoreCase) &&
            x.Contains(releaseNotesFilenamePrefix, StringComparison.OrdinalIgnoreCase));
        return this;
    }


    public Dictionary<ArtifactCategorization, IArtifact> AddArtifactsGroup(
        Dictionary<ArtifactCategorization, IArtifact> dictionaryArtifact,
        (string Key, IArtifact Value) artifactStructure)
    {
        // The key is (this artifact's source type, None, Key). A null Value is ignored and a new
        // key is added. An existing entry is replaced only when the incoming version is equal or
        // higher, so 1.2 replaces 1.2 but 1.1 leaves 1.2 in place.
        if (artifactStructure.Value != null &&
            !dictionaryArtifact.TryAdd((ArtifactSource.Value.ArtifactType, ArtifactTypeSubCategory.None,
                    artifactStructure.Key),
                artifactStructure.Value) &&
            (artifactStructure.Value.ArtifactVersion >=
             dictionaryArtifact[
                 (ArtifactSource.Value.ArtifactType, ArtifactTypeSubCategory.None, artifactStructure.Key)]
                 .ArtifactVersion))
            dictionaryArtifact[
                    (ArtifactSource.Value.ArtifactType, ArtifactTypeSubCategory.None, artifactStructure.Key)] =
                artifactStructure.Value;
        return dictionaryArtifact;
    }

    /// <summary>
    /// This is a lazy iterator, so nothing runs until enumeration, including the CombineWithin
    /// check. The description file comes first, then each component file with its optional EULA.
    /// </summary>
    public IEnumerable<(Uri uri, string filePath)> GetNestedArtifacts(string rootPath)
    {
        var baseDirectory = Path.Combine(rootPath, ArtifactSource.Key);
        var packageDirectory = Path.Combine(baseDirectory, Directory);
        yield return (new(ArtifactSource.Value.Url, Directory + DescriptionFileName),
            Path.Combine(baseDirectory, Directory, DescriptionFileName));
        foreach (var softwareComponent in SoftwareComponents)
        {
            yield return (new Uri(ArtifactSource.Value.Url, Directory + softwareComponent.FileName),
                CombineWithin(packageDirectory, softwareComponent.FileName));
            if (!string.IsNullOrEmpty(softwareComponent.EulaFile))
                yield return (new Uri(ArtifactSource.Value.Url, Directory + softwareComponent.EulaFile),
                    CombineWithin(packageDirectory, softwareComponent.EulaFile));
        }

        // The release notes path already starts with Directory, so it is resolved against the
        // source root rather than the package directory.
        if (!string.IsNullOrEmpty(_releaseNotesFileName))
            yield return (new Uri(ArtifactSource.Value.Url, _releaseNotesFileName),
                CombineWithin(baseDirectory, _releaseNotesFileName));
    }

    private static string CombineWithin(string baseDirectory, string relativePath)
    {
        var combined = Path.Combine(baseDirectory, relativePath);
        // Compares fully resolved paths, so "../x.dll" gives a result starting with ".." and is
        // rejected. A rooted result means a different root, such as another drive.
        var relative = Path.GetRelativePath(Path.GetFullPath(baseDirectory), Path.GetFullPath(combined));
        if (relative == ".." || relative.StartsWith(".." + Path.DirectorySeparatorChar) ||
            relative.StartsWith(".." + Path.AltDirectorySeparatorChar) || Path.IsPathRooted(relative))
            throw new InvalidDataException($"Artifact path '{relativePath}' is outside of the package directory.");
        return combined;
    }
}
