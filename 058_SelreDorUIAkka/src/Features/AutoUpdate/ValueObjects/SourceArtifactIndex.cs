/*
 * Locates an artifact by source name, group and absolute path. SourceFacade picks the keyed
 * ISource by Source and passes the other two on. Tuple conversions are positional.
 */
namespace SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

public record struct SourceArtifactIndex(string Source, string Group, string AbsolutePath)
{
    public static implicit operator (string, string, string)(SourceArtifactIndex value)
        => (value.Source, value.Group, value.AbsolutePath);

    public static implicit operator SourceArtifactIndex((string, string, string) sourceArtifactIndex)
        => new(sourceArtifactIndex.Item1, sourceArtifactIndex.Item2, sourceArtifactIndex.Item3);
}
