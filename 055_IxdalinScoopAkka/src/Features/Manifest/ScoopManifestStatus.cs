/*
 * Fixed set of manifest lookup outcomes, built like the bucket statuses with a value, name,
 * success flag and description; only FOUNDED is a success. Its first four failure names repeat the
 * bucket names, so a bucket result can be carried over by name.
 */
using Ixdalin.Foundation;

namespace Ixdalin.Scoop.Akka.Features.Manifest;

public class ScoopManifestStatus : EnumerationWithDescription
{
    public static readonly ScoopManifestStatus UNKNOWN = new(0, nameof(UNKNOWN), false, "Unknown");
    public static readonly ScoopManifestStatus FOUNDED = new(1, nameof(FOUNDED), true, "Manifest Founded");
    public static readonly ScoopManifestStatus PATH_DONT_EXISTS = new(2, nameof(PATH_DONT_EXISTS),false, "Scoop Repository don't exists");
    public static readonly ScoopManifestStatus EMPTY = new(3, nameof(EMPTY), false, "Scoop Repository empty");
    public static readonly ScoopManifestStatus CONTENT_CORRUPTED = new(4, nameof(CONTENT_CORRUPTED), false, "Scoop Repository Corrupted");
    public static readonly ScoopManifestStatus NOT_FOUNDED = new(5, nameof(NOT_FOUNDED), false, "Manifest Not Founded");
    public static readonly ScoopManifestStatus WRONG_FORMAT = new(6, nameof(WRONG_FORMAT), false, "Manifest with wrong format");

    private ScoopManifestStatus(int value, string name, bool success, string description) : base(value, name, description) => this.Success = success.ThrowIfNull(nameof(success));

    public bool Success { get; }
    /// <summary>
    /// Matches on Name rather than value. ScoopBucketStatus.EMPTY becomes EMPTY, while OK has no
    /// counterpart here and falls to the default, becoming UNKNOWN, which is a failure.
    /// </summary>
    public static explicit operator ScoopManifestStatus(ScoopBucketStatus status)
    {
        return status.Name switch
        {
            nameof(UNKNOWN) => UNKNOWN,
            nameof(PATH_DONT_EXISTS) => PATH_DONT_EXISTS,
            nameof(EMPTY) => EMPTY,
            nameof(CONTENT_CORRUPTED) => CONTENT_CORRUPTED,
            _ => UNKNOWN
        };
    }

}
