/*
 * Wraps the path of a zip archive. Extract first deletes the destination directory and all its
 * contents if it exists, then unpacks the archive into it. TryExtract turns any exception from
 * that into a false result.
 */
using System.IO;

namespace InstallationDomain.Akka.File.Compressed
{
    public class ZipFile : ICompressedFile
    {
        public ZipFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string Extension =>
            System.IO.Path.GetExtension(Path);

        /// <summary>
        /// GetExtension returns only the last extension, so "pkg.tar.zip" counts as compressed.
        /// </summary>
        public bool IsCompressed =>
            Extension.Contains(".zip");

        public void Extract(string destinationDirectory)
        {
            string zipFile = Path;
            if (Directory.Exists(destinationDirectory))
            {
                Directory.Delete(destinationDirectory, true);
            }
            System.IO.Compression.ZipFile.ExtractToDirectory(zipFile, destinationDirectory);
        }

        public bool TryExtract(string destinationDirectory)
        {
            try
            {
                Extract(destinationDirectory);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
