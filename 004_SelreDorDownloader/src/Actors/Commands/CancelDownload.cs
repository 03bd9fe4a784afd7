/*
 * Message asking the download manager to cancel every download of one request.
 */
# nullable enable
using System;
using Akka.Actor;

namespace SelreDor.Downloader.Actors.Commands;

internal sealed record CancelDownload(Guid RequestId) : IDownloaderCommand;
