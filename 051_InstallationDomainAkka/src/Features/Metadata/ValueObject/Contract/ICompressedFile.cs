/*
 * Contract for an archive at Path that is extracted to a directory, with a Try variant returning
 * bool.
 */
namespace InstallationDomain.Akka.Features.Metadata.ValueObject.Contract;

public interface ICompressedFile
{
    string Path { get; }
    void Extract(string destinationDirectory);
    bool TryExtract(string destinationDirectory);
}
