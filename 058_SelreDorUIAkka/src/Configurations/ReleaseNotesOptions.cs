/*
 * An immutable record naming the release-notes file prefix.
 */
namespace SelreDor.UI.Akka.Configurations
{
    public sealed record ReleaseNotesOptions
    {
        public const string OPTIONS = "ReleaseNotes";

        public required string FilenamePrefix { get; init; }
    }
}
