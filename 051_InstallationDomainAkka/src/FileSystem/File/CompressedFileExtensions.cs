/*
 * Lists the supported compressed extensions and checks a URL against them using only the part
 * before any '?', so "pkg.zip?v=2" matches ".zip"; matching is case-sensitive.
 */
using System.IO;
using System.Linq;

namespace InstallationDomain.Akka.FileSystem.File
{
    internal static class CompressedFileExtensions
    {
        public static string[] CompressedExtensions = new[] { ".zip"};

        public const string ZIP = ".zip";

        public static bool IsExtensionSupported(string url)
        {
            string extension = Path.GetExtension(url.Split('?')[0]);
            return CompressedExtensions
                .Any(e => e == extension);
        }
    }
}
