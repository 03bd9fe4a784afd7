/*
 * Creates file objects from paths and wraps files as compressed archives. Only an extension of
 * exactly ".zip" yields a ZipFile; any other extension throws NotSupportedException. Both methods
 * are virtual and can be overridden.
 */
using System;
using InstallationDomain.Akka.File;
using InstallationDomain.Akka.File.Compressed;

namespace InstallationDomain.Akka.FileSystem.File
{
    public class FileFactory
    {
        public virtual ICompressedFile NewCompressedFile(IFile file)
        {
            if (file.Extension == ".zip")
            {
                return new Akka.File.Compressed.ZipFile(file.Path);
            }
            throw new NotSupportedException("File extension is not a supported compressed file or is invalid.");
        }

        public virtual IFile CreateFileFromPath(string path) =>
            new File(path);
    }
}
