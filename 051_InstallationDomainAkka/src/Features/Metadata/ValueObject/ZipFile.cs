/*
 * Wraps a .zip path and unpacks it into a directory, either throwing on failure or reporting
 * failure as a boolean.
 */
using InstallationDomain.Akka.Features.Metadata.ValueObject.Contract;
using System.IO;
using System;
using System.IO.Compression;

namespace InstallationDomain.Akka.Features.Metadata.ValueObject;

public class ZipFile : ICompressedFile
{
    public const string EXTENSION = ".zip";
    public string Path { get; }

    public ZipFile(string path)
    {
        Path = path;
    }

    public void Extract(string destinationDirectory)
    {
        // Any existing destination is removed recursively first, because ExtractToDirectory
        // refuses to overwrite existing files. If extraction then fails, the old contents are
        // already gone.
        if (Directory.Exists(destinationDirectory))
        {
            Directory.Delete(destinationDirectory, true);
        }
        System.IO.Compression.ZipFile.ExtractToDirectory(Path, destinationDirectory);
    }

    /// <summary>
    /// Every exception from deletion or extraction is swallowed and reported as false.
    /// </summary>
    public bool TryExtract(string destinationDirectory)
    {
        try
        {
            Extract(destinationDirectory);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
