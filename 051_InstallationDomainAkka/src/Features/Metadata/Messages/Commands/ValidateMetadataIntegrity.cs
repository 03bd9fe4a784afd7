using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Verify the metadata integrity using checksum
/// </summary>
public record ValidateMetadataIntegrity : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Source metadata directory
    /// </summary>
    public string SourceDirectory { get; }

    /// <summary>
    /// Initializes a new <see cref="ValidateMetadataIntegrity"/>
    /// </summary>
    /// <param name="correlationId">Identity correlation id of actions performed</param>
    /// <param name="sourceDirectory">Source metadata directory</param>
    /// <exception cref="ArgumentNullException"><paramref name="sourceDirectory"/> was <see langword="null"/>.</exception>
    public ValidateMetadataIntegrity(Guid correlationId, string sourceDirectory) : base(correlationId)
    {
        // Whitespace-only directories are rejected like null, both as ArgumentNullException, so
        // SourceDirectory always holds at least one non-whitespace character.
        ArgumentNullException.ThrowIfNull(sourceDirectory);

        if (string.IsNullOrWhiteSpace(sourceDirectory)) {
            throw new ArgumentNullException(nameof(sourceDirectory));
        }
        SourceDirectory = sourceDirectory;
    }
}
