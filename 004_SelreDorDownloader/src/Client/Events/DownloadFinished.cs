/*
 * Completion event; a null Exception means success, otherwise it carries the failure.
 */
using SelreDor.Downloader.Client.ValueObjects;

namespace SelreDor.Downloader.Client.Events;

public sealed record DownloadFinished(Guid RequestId, DownloadSource Source, Exception? Exception = null);
