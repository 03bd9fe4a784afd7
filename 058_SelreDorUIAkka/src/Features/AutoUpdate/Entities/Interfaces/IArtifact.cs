/*
 * Describes a downloadable update artifact: its signature, version, path within its source, and
 * the named source it came from. It also declares operations to attach related files, merge the
 * artifact into a categorized dictionary, and list (Uri, local path) download pairs.
 */
#pragma warning disable CS1591

using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;
using SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

namespace SelreDor.UI.Akka.Features.AutoUpdate.Entities.Interfaces;

public interface IArtifact
{
    string Signature { get; protected set; }
    Version ArtifactVersion { get; }
    string AbsolutePath { get; protected set; }
    string Directory { get; }
    KeyValuePair<string, ArtifactSource> ArtifactSource { get; protected set; }
    IArtifact WithNestedPackages(IEnumerable<string> packagesAbsolutePath, string? releaseNotesFilenamePrefix);
    Dictionary<ArtifactCategorization, IArtifact> AddArtifactsGroup(
        Dictionary<ArtifactCategorization, IArtifact> dictionaryArtifact,
        (string Key, IArtifact Value) artifactStructure);
    IEnumerable<(Uri uri, string filePath)> GetNestedArtifacts(string rootPath);
    /// <summary>
    /// These default members change this same instance and return it for chaining. As interface
    /// defaults, they can be called only through an IArtifact-typed reference.
    /// </summary>
    public IArtifact WithAbsolutePath(string absolutePath)
    {
        AbsolutePath = absolutePath;
        return this;
    }
    public IArtifact WithArtifactSource(KeyValuePair<string, ArtifactSource> artifactSource)
    {
        ArtifactSource = artifactSource;
        return this;
    }
}
