/*
 * Holds a settable map from string keys to dependency ranges, with no logic of its own.
 */
namespace SelreDor.UI.Akka.ValueObject;

public record LegacyDependency
{
    public System.Collections.Generic.IDictionary<string, Dependency> Dependencies { get; set; }
}
