using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Extract metadata file
/// </summary>
public record ExtractMetadata : MessageComponentIdentifiable<Guid>
{
    /// <summary>
    /// Zip File full path
    /// </summary>
    public string FullFilePath { get; }

    /// <summary>
    /// Destination folder
    /// </summary>
    public string DestinationDirectory { get; }

    /// <summary>
    /// Initializes a new <see cref="ExtractMetadata"/>
    /// </summary>
    /// <param name="correlationId">Identity correlation id of actions performed</param>
    /// <param name="fullFilePath">Source Folder</param>
    /// <param name="destinationDirectory">Destination folder</param>
    /// <param name="componentName">Component name</param>
    /// <exception cref="ArgumentNullException"><paramref name="fullFilePath"/>, <paramref name="destinationDirectory"/>.</exception>
    public ExtractMetadata(Guid correlationId, string fullFilePath, string destinationDirectory, string componentName) : base(correlationId, componentName)
    {
        // Only the zip path and destination folder are checked here; the component name goes to
        // the base type unchecked.
        ArgumentNullException.ThrowIfNull(fullFilePath);
        ArgumentNullException.ThrowIfNull(destinationDirectory);


        // An empty or whitespace-only path is treated like null and raises ArgumentNullException,
        // not ArgumentException.
        if (string.IsNullOrWhiteSpace(fullFilePath))
        {
            throw new ArgumentNullException(nameof(fullFilePath));
        }

        if (string.IsNullOrWhiteSpace(destinationDirectory))
        {
            throw new ArgumentNullException(nameof(destinationDirectory));
        }

        // Paths are stored as given, without normalising them or checking that they exist.
        FullFilePath = fullFilePath;
        DestinationDirectory = destinationDirectory;
    }
}
