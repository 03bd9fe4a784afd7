using System;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

/// <summary>
/// Progress of the download in %
/// </summary>
/// <param name="SubComponent">%-progress of the current download</param>
/// <param name="Global">%-progress of the overall download (for multiple sources)</param>
public sealed record DownloadProgress(int SubComponent, int Global);
