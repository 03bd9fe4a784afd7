namespace SelreDor.Downloader.Actors.Commands;

/// <summary>
/// Marks the messages that DownloaderManager handles.
/// </summary>
public interface IDownloaderCommand
{
}
