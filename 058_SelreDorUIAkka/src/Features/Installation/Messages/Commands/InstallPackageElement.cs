/*
 * Command to install one package element, linked to an installation correlation id, with metadata
 * URL, metadata SHA-256 and optional binaries URL.
 */
using SelreDor.UI.Akka.Features.Installation.ValueObjects;

namespace SelreDor.UI.Akka.Features.Installation.Messages.Commands;
public sealed record InstallPackageElement(
    Guid CorrelationId,
    TimeSpan Timeout,
    string InstallationCorrelationId,
    PackageElement Package,
    string MetadataURL,
    string MetadataFileSHA256,
    string BinariesURL = null)
{
    /// <summary>
    /// The topic name is static, so it is not part of record equality.
    /// </summary>
    public static string TOPIC => "InstallPackageElement";
};
