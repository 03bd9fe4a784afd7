/*
 * Describes a file by its path and computes the extension and whether it is a supported compressed
 * type once, in the constructor. The match is case-sensitive, so ".ZIP" does not count as
 * compressed.
 */
using global::System.IO;
using System.Linq;
using InstallationDomain.Akka.File;

namespace InstallationDomain.Akka.FileSystem.File
{
    public class File : IFile
    {
        public File(string path)
        {
            Path = path;
            Extension = System.IO.Path.GetExtension(Path);
            IsCompressed = CompressedFileExtensions.CompressedExtensions
                .Any(extension => extension == Extension);
        }

        public string Path { get; }

        public string Extension { get; }

        public bool IsCompressed { get; }
    }
}
