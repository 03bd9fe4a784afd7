using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SelreDor.UI.Akka.Configurations;
using SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Entities;

/// <summary>
/// Defines an operation mode
/// This an entity. This descriptor loads only the low-size properties
/// </summary>
public record LazyOperationModeDescription : IArtifact
{
    /// <summary>
    /// These substrings mark a key as a nested package file. They match anywhere in the key,
    /// ignoring case.
    /// </summary>
    private static readonly string[] NESTEDPACKAGESNAMES = [LazyPackageDescription.DescriptionFileName,
        ".json.zip", ".html"];
    [JsonIgnore]
    private readonly List<string> _packagesStructures = [];
    private string _releaseNotesFileName = string.Empty;

    /// <summary>
    /// OpModel file name
    /// </summary>
    public required string Signature { get; set; }

    /// <summary>
    /// Display name
    /// </summary>
    public required string DisplayName { get; set; }

    /// <summary>
    /// Operation mode name
    /// </summary>
    public required string Name { get; set; }

    /// <summary>
    /// Version
    /// </summary>
    public required Version Version { get; set; }

    /// <summary>
    /// Timeout
    /// </summary>
    public required string Timeout { get; set; }

    /// <summary>
    /// Display Timeout
    /// </summary>
    public required string DisplayTimeout { get; set; }

    /// <summary>
    /// Operation mode file 
    /// </summary>
    /// <remarks>
    /// Provides relative path
    /// </remarks>
    public required string FileName { get; set; }

    /// <summary>
    /// Operation mode hash
    /// </summary>
    public required string FileNameHash { get; set; }

    /// <summary>
    /// Packages that depends on this operation mode
    /// </summary>
    public required string[] Packages { get; set; }

    /// <summary>
    /// Operation Mode EULA file
    /// </summary>
    public required string EulaFile { get; set; }

    /// <summary>
    /// Operation Mode EULA file hash
    /// </summary>
    public required string EulaFileHash { get; set; }

    /// <summary>
    /// Operation mode description
    /// </summary>
    public required string Description { get; set; }

    /// <summary>
    /// Operation mode file icon
    /// </summary>
    public required object[] IconFile { get; set; }


    [JsonIgnore]
    public Version ArtifactVersion => Version;

    [JsonIgnore]
    public string AbsolutePath { get; set; } = null!;

    /// <summary>
    /// Takes the first two slash-separated segments of AbsolutePath plus a trailing slash, so
    /// "opA/1.2.0/OpModeDescription.json" gives "opA/1.2.0/". AbsolutePath must be set and contain
    /// a '/', otherwise this throws.
    /// </summary>
    [JsonIgnore]
    public string Directory => $"{AbsolutePath.Split('/')[0]}/{AbsolutePath.Split('/')[1]}/";

    [JsonIgnore]
    public KeyValuePair<string, AutoUpdateOptions.ArtifactSource> ArtifactSource { get; set; }

    private const string DESCRIPTIONFILENAME = "OpModeDescription.json";
    [JsonIgnore]
    public static string DescriptionFileName => DESCRIPTIONFILENAME;

    /// <summary>
    /// Finds the nested packages located in the same directory of the Artifact
    /// </summary>
    /// <remarks>
    /// It should be called once the AbsolutePath is assigned
    /// </remarks>
    /// <param name="packagesAbsolutePath"></param>
    /// <returns></returns>
    public IArtifact WithNestedPackages(IEnumerable<string?> packagesAbsolutePath, string releaseNotesFilenamePrefix)
    {
        // Backslashes become slashes so the names compare against the slash-separated bucket keys.
        var packagesName = Packages.Select(package => package.Replace(@"\", "/")).ToList();

        // Invalidates the packages
        Packages = Array.Empty<string>();

        // A key that matches several package names is added once per match, so the list can hold
        // duplicates.
        foreach (var package in packagesName)
        {
            _packagesStructures.AddRange(packagesAbsolutePath

                // Captures those Absolute Path that contain the package name
                .Where(packageAbsolutePath => (packageAbsolutePath?.Contains(package, StringComparison.CurrentCultureIgnoreCase)) ?? false)

                // Captures the abolute path
                .Select(packageAbsolutePath => (packageAbsolutePath) ?? string.Empty)

                // Filters out any path that could resolve into a blank value
                .Where(packageAbsolutePath => !string.IsNullOrEmpty(packageAbsolutePath))

                // Keeps only the paths that refer to a nested package file
                .Where(packageAbsolutePath => NESTEDPACKAGESNAMES.Any(nestedPackage => packageAbsolutePath!.Contains(nestedPackage, StringComparison.CurrentCultureIgnoreCase))
            ));
        };

        // AbsolutePath must already be set because Directory is read. If more than one key in the
        // directory matches, SingleOrDefault throws; if none matches, the field becomes null.
        if(!string.IsNullOrWhiteSpace(releaseNotesFilenamePrefix))
        {
            _releaseNotesFileName = packagesAbsolutePath.SingleOrDefault(x => x.StartsWith(Directory, StringComparison.OrdinalIgnoreCase) && x.Contains(releaseNotesFilenamePrefix, StringComparison.OrdinalIgnoreCase));
        }

        return this;
    }

    /// <summary>
    /// Checks that the artifact struct is present in the selected source dictionary
    /// </summary>
    /// <param name="dictionaryArtifact"></param>
    /// <param name="artifactStructure"></param>
    /// <returns></returns>
    public Dictionary<ArtifactCategorization, IArtifact> AddArtifactsGroup(Dictionary<ArtifactCategorization, IArtifact> dictionaryArtifact, (string Key, IArtifact Value) artifactStructure)
    {
        // Checks whether the artifact group is present
        var artifactSubcategory = ArtifactSource.Value.ArtifactFilters[artifactStructure.Key].SubCategoryFilters[Name];
        // Both the group and Name must be configured, or the indexers throw KeyNotFoundException.
        // A subcategory of None leaves the mode untracked. For each (type, subcategory, group) the
        // highest Version is kept, and on a tie the later one wins; 1.10.0 replaces 1.2.0.
        if (artifactSubcategory is not AutoUpdateOptions.ArtifactTypeSubCategory.None)
        {
            // Checks whether the artifact has been added
            if (!dictionaryArtifact.TryAdd((ArtifactSource.Value.ArtifactType, artifactSubcategory, artifactStructure.Key), artifactStructure.Value))
            {
                // Checks whether the new artifact substitutes the original
                if (artifactStructure.Value.ArtifactVersion >= dictionaryArtifact[(ArtifactSource.Value.ArtifactType, artifactSubcategory, artifactStructure.Key)].ArtifactVersion)
                {
                    // Replaces the artifact
                    dictionaryArtifact[(ArtifactSource.Value.ArtifactType, artifactSubcategory, artifactStructure.Key)] = artifactStructure.Value;
                }
            }
        }
        // The same dictionary is mutated and returned, so it can be threaded through as an
        // accumulator.
        return dictionaryArtifact;
    }

    /// <summary>
    /// Yields lazily, in this order: description, main file, release notes, EULA, then packages. A
    /// path that escapes the folder throws only when its item is reached. Url needs a trailing
    /// slash, or its last segment is replaced.
    /// </summary>
    public IEnumerable<(Uri uri, string filePath)> GetNestedArtifacts(string rootPath)
    {
        var baseDirectory = Path.Combine(rootPath, ArtifactSource.Key);

        yield return (new Uri(ArtifactSource.Value.Url, $"{Directory}{DescriptionFileName}"), ResolveLocalPath(baseDirectory, Directory, DescriptionFileName));
        yield return (new Uri(ArtifactSource.Value.Url, $"{Directory}{FileName}"), ResolveLocalPath(baseDirectory, Directory, FileName));
        if (!string.IsNullOrEmpty(_releaseNotesFileName))
        {
            // Release-note and package entries are full bucket keys, so they are not prefixed with
            // Directory.
            yield return (new Uri(ArtifactSource.Value.Url, $"{_releaseNotesFileName}"), ResolveLocalPath(baseDirectory, _releaseNotesFileName));
        }
        if (!string.IsNullOrEmpty(EulaFile))
        {
            yield return (new Uri(ArtifactSource.Value.Url, $"{Directory}{EulaFile}"), ResolveLocalPath(baseDirectory, Directory, EulaFile));
        }

        foreach (var subArtifact in _packagesStructures)
        {
            yield return (new Uri(ArtifactSource.Value.Url, $"{subArtifact}"), ResolveLocalPath(baseDirectory, subArtifact));
        }
    }

    private static string ResolveLocalPath(string baseDirectory, params string[] relativeParts)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
        // A rooted part makes Path.Combine drop the base, and ".." can climb out. Comparing the
        // normalized path with the base catches both, so base "root/src" with part "../x" throws.
        var fullPath = Path.GetFullPath(Path.Combine(relativeParts.Prepend(basePath).ToArray()));
        var relative = Path.GetRelativePath(basePath, fullPath);
        if (relative == ".."
            || relative.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
            || relative.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal)
            || Path.IsPathRooted(relative))
        {
            throw new InvalidOperationException($"Artifact path '{string.Join("", relativeParts)}' resolves outside the download folder");
        }
        return Path.Combine(relativeParts.Prepend(baseDirectory).ToArray());
    }
}
