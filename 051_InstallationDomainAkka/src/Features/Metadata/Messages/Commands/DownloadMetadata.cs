using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Download metadata file
/// </summary>
public record DownloadMetadata : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Source URL
    /// </summary>
    public string SourceUrl { get; }

    /// <summary>
    /// Destination folder
    /// </summary>
    public string DestinationDirectory { get; }

    /// <summary>
    /// Timeout
    /// </summary>
    public TimeSpan Timeout { get; }

    /// <summary>
    /// Initializes a new <see cref="DownloadMetadata"/>
    /// </summary>
    /// <param name="correlationId">Identity correlation id of actions performed</param>
    /// <param name="sourceUrl">Source URL</param>
    /// <param name="destinationDirectory">Destination folder</param>
    /// <param name="timeout">Timeout</param>
    /// <exception cref="ArgumentNullException"><paramref name="sourceUrl"/>, <paramref name="destinationDirectory"/> or <paramref name="timeout"/> was <see langword="null"/>.</exception>
    public DownloadMetadata(Guid correlationId, string sourceUrl, string destinationDirectory, TimeSpan timeout) : base(correlationId)
    {
        // Null, empty and whitespace-only values all raise ArgumentNullException naming the
        // parameter, so callers handle one exception type for a missing URL or folder.
        ArgumentNullException.ThrowIfNull(sourceUrl);
        ArgumentNullException.ThrowIfNull(destinationDirectory);
        ArgumentNullException.ThrowIfNull(timeout);

        // A URL made only of spaces counts as missing, the same as null.
        if (string.IsNullOrWhiteSpace(sourceUrl))
        {
            throw new ArgumentNullException(nameof(sourceUrl));
        }

        if (string.IsNullOrWhiteSpace(destinationDirectory))
        {
            throw new ArgumentNullException(nameof(destinationDirectory));
        }
        SourceUrl = sourceUrl;
        DestinationDirectory = destinationDirectory;
        // Timeout is stored as given; zero or negative spans are not rejected here.
        Timeout = timeout;
    }
}
