/*
 * Immutable, serializable wrapper around a folder path; ToString returns that path unchanged.
 */
using System;

namespace InstallationDomain.Akka;

[Serializable]
public class DownloadFolder {
    public DownloadFolder(string path) => Path = path;
        
    public string Path { get; }
        
    public override string ToString() => Path;
}
