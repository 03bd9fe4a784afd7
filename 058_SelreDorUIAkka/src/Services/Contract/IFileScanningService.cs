/*
 * Finds files by name within a directory, using System.IO.Abstractions file and directory types.
 */
using System.IO.Abstractions;

namespace SelreDor.UI.Akka.Services.Contract
{
    public interface IFileScanningService
    {
        IEnumerable<IFileInfo> ScanFiles(string fileName, IDirectoryInfo directoryInfo);
    }
}
