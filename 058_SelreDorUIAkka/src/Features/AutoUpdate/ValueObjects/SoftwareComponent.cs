/*
 * Describes one downloadable component. It holds the name, version, file and its SHA-256 hash,
 * EULA file and its hash, and a timeout. Every member must be set.
 */
namespace SelreDor.UI.Akka.Features.AutoUpdate.ValueObjects;

public record SoftwareComponent
{
    public required string ComponentName { get; set; }
    public required string ComponentVersion { get; set; }
    public required string FileName { get; set; }
    public required string Sha256 { get; set; }
    public required string EulaFile { get; set; }
    public required string EulaFileHash { get; set; }
    /// <summary>
    /// Timeout is held as text; nothing here parses it.
    /// </summary>
    public required string Timeout { get; set; }
}
