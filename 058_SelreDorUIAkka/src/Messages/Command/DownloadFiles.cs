/*
 * Wraps a file-to-download sequence, stored by reference, so a lazy query runs only when read.
 */
namespace SelreDor.UI.Akka.Messages.Command;

using SelreDor.UI.Akka.ValueObject.Contract;

public record DownloadFiles
{
    public DownloadFiles(IEnumerable<IFileToDownload> filesToDownload)
    {
        FilesToDownload = filesToDownload;
    }

    public IEnumerable<IFileToDownload> FilesToDownload { get; }
}
