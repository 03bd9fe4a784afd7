/*
 * Progress event carrying percentage complete and total file size in megabytes.
 */
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Client.Events;

public sealed record DownloadProgressChanged(
    Guid RequestId,
    DownloadSource Source,
    double Percentage,
    float TotalSizeInMB);
