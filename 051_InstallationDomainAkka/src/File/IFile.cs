namespace InstallationDomain.Akka.File;

/// <summary>
/// A file the installation domain downloads or extracts (FileSystem.File.File); written from its implementations.
/// </summary>
public interface IFile
{
    string Path { get; }

    string Extension { get; }

    bool IsCompressed { get; }
}
