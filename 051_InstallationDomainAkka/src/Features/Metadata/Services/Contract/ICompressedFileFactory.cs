/*
 * Contract that wraps a file at a full path as an ICompressedFile.
 */
using InstallationDomain.Akka.Features.Metadata.ValueObject.Contract;

namespace InstallationDomain.Akka.Features.Metadata.Services.Contract;

public interface ICompressedFileFactory
{
    ICompressedFile New(string fullFilePath);
}
