/*
 * Message that starts one file download, carrying the request id, source, target folder and the
 * callbacks that receive progress and the final result.
 */
# nullable enable
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using SelreDor.Downloader.Client.Events;
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Actors.Commands;

public sealed record DownloadFile(
    Guid CorrelationId,
    DownloadSource Source,
    DirectoryInfo Destination,
    Action<DownloadProgressChanged> ProgressChanged,
    Action<DownloadFinished> DownloadFinished) : IDownloaderCommand;
