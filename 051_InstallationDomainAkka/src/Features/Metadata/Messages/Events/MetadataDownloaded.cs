using System;

using InstallationDomain.Akka.Messages.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Messages.Events;
/// <inheritdoc cref="MessageIdentifiable{T}"/>
public record MetadataDownloaded
    : MessageIdentifiable<Guid>
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MetadataDownloaded"/> class.
    /// </summary>
    /// <param name="correlationId">
    ///     Identifies the current message. 
    /// </param>
    /// <param name="fullFilePath">
    ///     The downloaded file fully qualified path.
    /// </param>
    /// <param name="status">
    ///     The status of operation.
    /// </param>
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="status"/> is <see langword="null"/>.
    /// </exception>
    public MetadataDownloaded(Guid correlationId, string fullFilePath, DownloadStatus status)
        : base(correlationId)
    {
        // Only status is required. The fullFilePath value is stored unchecked and may be null or
        // empty, so readers should consult Status before using the path.
        ArgumentNullException.ThrowIfNull(status);
        Status = status;
        FullFilePath = fullFilePath;
    }

    /// <summary>
    ///     The downloaded file fully qualified path.
    /// </summary>
    public string FullFilePath { get; }

    /// <summary>
    ///     The status of operation.
    /// </summary>
    public DownloadStatus Status { get; }
}
