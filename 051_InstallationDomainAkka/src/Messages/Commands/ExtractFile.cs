/*
 * Asks for a file to be extracted into a destination directory under a package name, tagged with a
 * Guid.
 */
using InstallationDomain.Akka.File;

namespace InstallationDomain.Akka.Messages.Commands
{
    public class ExtractFile
    {
        public ExtractFile(IFile file, Guid guid, string destinationDirectory, string packageName)
        {
            File = file;
            Guid = guid;
            DestinationDirectory = destinationDirectory;
            PackageName = packageName;
        }
        public IFile File { get; }
        /// <summary>
        /// The only settable property, so the Guid can be changed after construction while the
        /// other values stay fixed.
        /// </summary>
        public Guid Guid { get; set; }
        public string DestinationDirectory { get; }
        public string PackageName { get; }
    }
}
