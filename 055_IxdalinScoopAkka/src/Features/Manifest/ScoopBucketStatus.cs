/*
 * Fixed set of bucket validation outcomes, each pairing a numeric value and name with a Success
 * flag and a readable description; only OK is a success.
 */
using Ixdalin.Foundation;

namespace Ixdalin.Scoop.Akka.Features.Manifest;

/// <summary>
/// Status of a Scoop bucket validation.
/// </summary>
public class ScoopBucketStatus : EnumerationWithDescription
{
    public static readonly ScoopBucketStatus UNKNOWN = new(0, nameof(UNKNOWN), false, "Unknown");

    public static readonly ScoopBucketStatus OK = new(1, nameof(OK), true, "Scoop Repository is ok");

    public static readonly ScoopBucketStatus PATH_DONT_EXISTS = new(2, nameof(PATH_DONT_EXISTS),
        false, "Scoop Repository don't exists");

    public static readonly ScoopBucketStatus EMPTY = new(3, nameof(EMPTY), false, "Scoop Repository empty");
    public static readonly ScoopBucketStatus CONTENT_CORRUPTED = new(4, nameof(CONTENT_CORRUPTED), false, "Scoop Repository Corrupted");

    /// <summary>
    /// The constructor is private, so the five static fields above are the only instances that
    /// exist.
    /// </summary>
    private ScoopBucketStatus(int value, string name, bool success, string description) : base(value, name, description)
    {
        this.Success = success.ThrowIfNull(nameof(success));
    }

    public bool Success { get; }
}
