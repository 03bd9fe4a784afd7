using System;

using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MessageComponentIdentifiable{T}"/>
public record MetadataExtracted
    : MessageComponentIdentifiable<Guid>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MetadataExtracted"/> class.
    /// </summary>
    /// <param name="correlationId">
    ///     Identifies the current message.
    /// </param>
    /// <param name="extractionDirectory">
    ///     The path where extraction occurred.
    ///     <para>- or -</para>
    ///     <see langword="null"/> when <paramref name="status"/> is failed.
    /// </param>
    /// <param name="componentName">
    ///     The name of the component the event message belongs to.
    /// </param>
    /// <param name="status">
    ///     The status of operation.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="status"/> is <see langword="null"/>.
    /// </exception>
    public MetadataExtracted(
        Guid correlationId,
        string extractionDirectory,
        string componentName,
        ExtractionStatus status)
        : base(correlationId, componentName)
    {
        // Status is required, but extractionDirectory is not checked because it is documented as
        // null when extraction failed. Readers must check Status before using ExtractionDirectory.
        // The componentName value goes to the base record.
        ArgumentNullException.ThrowIfNull(status);
        Status = status;
        ExtractionDirectory = extractionDirectory;
    }

    /// <summary>
    ///     The path where extraction occurred.
    /// </summary>
    public string ExtractionDirectory { get; }

    /// <summary>
    ///     The status of operation.
    /// </summary>
    public ExtractionStatus Status { get; }
}
