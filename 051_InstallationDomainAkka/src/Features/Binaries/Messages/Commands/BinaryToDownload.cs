namespace InstallationDomain.Akka.Features.Binaries.Messages.Commands;


/// <summary>
/// Simple Record to download
/// </summary>
/// <param name="SourceUri"></param>
/// <param name="Destination"></param>
/// <param name="ComponentName"></param>
internal sealed record BinaryToDownload(string SourceUri, DirectoryInfo Destination, string ComponentName);
