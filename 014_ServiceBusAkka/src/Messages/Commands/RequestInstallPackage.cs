namespace ServiceBus.Akka.Messages.Commands;

/// <summary>
/// A <see cref="RequestInstallPackage"/> request the installation of a package.
/// The <see cref="RequesterId" />, should identify the service or user which triggered the action. 
/// </summary>
public record RequestInstallPackage
{
    /// <param name="correlationId">An ID used to match a particular operation, also when running the installation in an asynchronous </param>
    /// <param name="requesterId">An ID which identifies the service or user which triggered the action</param>
    public RequestInstallPackage(
        string? correlationId, Guid requesterId, DTO.Interface.IPackageRepresentation package, TimeSpan timeout, string? metadataURL)
    {
        // The record's value equality covers all five properties, including the package.
        CorrelationId = correlationId;
        RequesterId = requesterId;
        Package = package;
        Timeout = timeout;
        MetadataURL = metadataURL;
    }

    /// <summary>
    /// May be null; it is stored unchecked.
    /// </summary>
    public string? CorrelationId { get; }

    public Guid RequesterId { get; }

    public DTO.Interface.IPackageRepresentation Package { get; }

    /// <summary>
    /// Stored as given; zero or negative spans are not rejected here.
    /// </summary>
    public TimeSpan Timeout { get; }

    public string? MetadataURL { get; }
}
