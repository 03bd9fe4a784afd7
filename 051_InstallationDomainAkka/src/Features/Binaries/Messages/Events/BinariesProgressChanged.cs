using SelreDor.Downloader.Client.ValueObjects;
using SelreDor.Security.Akka.Messages.Contracts;

namespace InstallationDomain.Akka.Features.Binaries.Messages.Events;

/// <summary>
/// Return the Progress of the Download (if it was able/or not to download the files)
/// </summary>
/// <param name="CorrelationId"></param>
/// <param name="Source"></param>
/// <param name="Destination"></param>
/// <param name="Progress"></param>
/// <param name="SizeInMB"></param>
/// <param name="GlobalProgress"></param>
internal sealed record BinariesProgressChanged(Guid CorrelationId, DownloadSource Source, DirectoryInfo Destination, double Progress, int SizeInMB, double GlobalProgress);
