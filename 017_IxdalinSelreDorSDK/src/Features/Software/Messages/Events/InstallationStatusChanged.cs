using Ixdalin.SelreDor.SDK.Features.Software.DTOs;
using Ixdalin.SelreDor.SDK.Messages.Contract;

namespace Ixdalin.SelreDor.SDK.Features.Software.Messages.Events;

/// <summary>
/// Progress of one install: the package, the sub-package in work, the status and, while
/// downloading, the download figures.
/// </summary>
public sealed record InstallationStatusChanged(
    Guid CorrelationId,
    string InstallationCorrelationId,
    PackageModule Package,
    PackageModule SubPackage,
    InstallationStatus Status,
    int Progress,
    string Message,
    TimeSpan Timeout,
    DownloadDetails? DownloadDetails = null) : MessageIdentifiable<Guid>(CorrelationId)
{
    public static readonly string TOPIC = nameof(InstallationStatusChanged);
}

public sealed record DownloadDetails(int SubPackageSizeInMB, int SubPackageProgress, int GlobalProgress);
