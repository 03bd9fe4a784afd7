/*
 * Chooses a compressed-file handler from a path's extension, returning a ZipFile for ".zip" paths.
 */
using InstallationDomain.Akka.Features.Metadata.Services.Contract;
using InstallationDomain.Akka.Features.Metadata.ValueObject;
using InstallationDomain.Akka.Features.Metadata.ValueObject.Contract;
using System;
using System.IO;

namespace InstallationDomain.Akka.Features.Metadata.Services;

public class CompressedFileFactory : ICompressedFileFactory
{
    public ICompressedFile New(string fullFilePath)
    {
        // Path.GetExtension keeps the leading dot and the match is case-sensitive. So "a.zip" is
        // accepted, while "a.ZIP", a path with no extension, or null all throw
        // NotSupportedException.
        return Path.GetExtension(fullFilePath) switch
        {
            ZipFile.EXTENSION => new ZipFile(fullFilePath),
            _ => throw new NotSupportedException("File extension is not a supported compressed file or is invalid.")
        };
    }
}
