using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Commands;

/// <summary>
/// Update metadata file
/// </summary>
public record UpdateMetadata : MessageComponentIdentifiable<Guid>
{
    /// <summary>
    /// Metadata file Url
    /// </summary>
    public string MetadataFileUrl { get; }

    /// <summary>
    /// Source metadata file folder
    /// </summary>
    public string SourceMetadataFolder { get; }

    /// <summary>
    /// Initializes a new <see cref="UpdateMetadata"/>
    /// </summary>
    /// <param name="correlationId">Identity correlation id of actions performed</param>
    /// <param name="componentName">Component name</param>
    /// <param name="metadataFileUrl">Metadata file Url</param>
    /// <param name="sourceMetadataFolder">Source metadata file folder</param>
    /// <exception cref="ArgumentNullException"><paramref name="metadataFileUrl"/> or <paramref name="sourceMetadataFolder"/> was <see langword="null"/>.</exception>
    public UpdateMetadata(Guid correlationId, string componentName, string metadataFileUrl, string sourceMetadataFolder)
        : base(correlationId, componentName)
    {
        // Null, empty and whitespace-only values for the URL and folder all raise
        // ArgumentNullException with the parameter name; the component name is left to the base
        // type.
        ArgumentNullException.ThrowIfNull(metadataFileUrl);
        ArgumentNullException.ThrowIfNull(sourceMetadataFolder);

        if (string.IsNullOrWhiteSpace(metadataFileUrl))
        {
            throw new ArgumentNullException(nameof(metadataFileUrl));
        }

        if (string.IsNullOrWhiteSpace(sourceMetadataFolder))
        {
            throw new ArgumentNullException(nameof(sourceMetadataFolder));
        }
        // The URL is kept as a plain string and not parsed, so this constructor does not catch a
        // malformed address.
        MetadataFileUrl = metadataFileUrl;
        SourceMetadataFolder = sourceMetadataFolder;
    }
}
