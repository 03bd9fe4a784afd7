/*
 * Message asking the manager to resume the stopped downloads of one request.
 */
using System;

namespace SelreDor.Downloader.Actors.Commands;

public sealed record ResumeDownload(Guid RequestId) : IDownloaderCommand;
