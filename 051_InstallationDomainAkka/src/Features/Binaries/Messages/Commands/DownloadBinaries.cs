using SelreDor.Security.Akka.Messages.Contracts;

namespace InstallationDomain.Akka.Features.Binaries.Messages.Commands;

/// <summary>
/// Perform Download Binaries to defined Path
/// </summary>
/// <param name="CorrelationId"></param>
/// <param name="Binaries"></param>
/// <param name="Timeout"></param>
internal sealed record DownloadBinaries(Guid CorrelationId, IEnumerable<BinaryToDownload> Binaries, TimeSpan Timeout) : MessageIdentifiable<Guid>(CorrelationId);
