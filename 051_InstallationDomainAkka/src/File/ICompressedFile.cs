namespace InstallationDomain.Akka.File;

/// <summary>
/// A compressed file that extracts into a folder (File.Compressed.ZipFile); written from its implementation.
/// </summary>
public interface ICompressedFile : IFile
{
    void Extract(string destinationDirectory);

    bool TryExtract(string destinationDirectory);
}
