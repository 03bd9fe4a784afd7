/*
 * Groups an artifact's type, subcategory and group into one value. Implicit conversions to and
 * from a three-item tuple allow positional creation and deconstruction.
 */
using static SelreDor.UI.Akka.Configurations.AutoUpdateOptions;

namespace SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

public record struct ArtifactCategorization(ArtifactType Type, ArtifactTypeSubCategory ArtifactTypeSubCategory, string Group)
{
    public static implicit operator (ArtifactType, ArtifactTypeSubCategory, string)(ArtifactCategorization value)
        => (value.Type, value.ArtifactTypeSubCategory, value.Group);

    /// <summary>
    /// Item1, Item2 and Item3 map in order to Type, ArtifactTypeSubCategory and Group.
    /// </summary>
    public static implicit operator ArtifactCategorization((ArtifactType, ArtifactTypeSubCategory, string) artifactCategorization)
        => new(artifactCategorization.Item1, artifactCategorization.Item2, artifactCategorization.Item3);
}
