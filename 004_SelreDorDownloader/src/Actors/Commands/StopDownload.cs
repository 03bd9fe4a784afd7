/*
 * Message asking the manager to stop the running downloads of one request.
 */
using System;

namespace SelreDor.Downloader.Actors.Commands;

internal sealed record StopDownload(Guid RequestId) : IDownloaderCommand;
