/*
 * Describes one installable version of an operation mode: its number, file locations, license,
 * timeouts and packages. The constructor fills the core values. The chained Set methods add the
 * root directory, directory, remote URL, priority and a back reference, each returning the same
 * instance. Release notes are looked up on demand in Directory using the prefix given at
 * construction. Instances sort by Version alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static SelreDor.UI.Akka.DTOs;
using SelreDor.UI.Shared;
using Version = System.Version;

namespace SelreDor.UI.ViewModels.OperationMode;

public class OperationModeVersionViewModel : IComparable<OperationModeVersionViewModel>
{
    private readonly string releaseNotesFileNamePrefix;

    public OperationModeVersionViewModel(Version version, string metadataFileName, string fullPath, string license, TimeSpan timeout, TimeSpan displayTimeout, HashSet<string> packages, string name, string releaseNotesFileNamePrefix)
    {
        this.releaseNotesFileNamePrefix = releaseNotesFileNamePrefix;
        Name = name;
        Version = version;
        FullPath = fullPath;
        MetadataFileName= metadataFileName;
        License = license;
        Timeout = timeout;
        DisplayTimeout = displayTimeout;
        Packages = packages;
    }

    public string Name { get; set; }
    public Version Version { get; set; }
    public string FullPath { get; set; }
    public string RootDirectory { get; set; }
    public string Directory { get; set; }
    public string MetadataFileName { get; set; }
    public string License { get; set; }
    public TimeSpan Timeout { get; set; }
    public TimeSpan DisplayTimeout { get; set; }
    public HashSet<string> Packages { get; set; }
    /// <summary>
    /// Writable only through SetRemoteUrl.
    /// </summary>
    public string RemoteUrl { get; private set; }
    public int Priority { get; set; }
    public OperationModeItem OperationModeItemReference { get; set; }
    public bool HasLicense => !string.IsNullOrWhiteSpace(License);

    /// <summary>
    /// True only when the search below finds a file, so every read touches the file system.
    /// </summary>
    public bool HasReleaseNotes => !string.IsNullOrWhiteSpace(ReleaseNotesFilePath);

    /// <summary>
    /// Searched on every read, in the top level of Directory only, for names that start with the
    /// prefix. The first match wins and no match gives null. Any exception, for example while
    /// Directory is still null, gives an empty string.
    /// </summary>
    public string ReleaseNotesFilePath
    {
        get
        {
            try
            {
                return new DirectoryInfo(Directory).GetFiles(releaseNotesFileNamePrefix + "*", System.IO.SearchOption.TopDirectoryOnly)?.FirstOrDefault()?.FullName;
            }
            catch 
            {
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Priority, path and name play no part, so two entries with the same Version compare as equal.
    /// </summary>
    public int CompareTo(OperationModeVersionViewModel other)
    {
        return Version.CompareTo(other.Version);
    }

    public OperationModeVersionViewModel SetRootDirectory(string rootDirectory)
    {
        RootDirectory = rootDirectory;
        return this;
    }
    public OperationModeVersionViewModel SetDirectory(string directory)
    {
        Directory = directory;
        return this;
    }
    public OperationModeVersionViewModel SetRemoteUrl(string remoteUrl)
    {
        RemoteUrl = remoteUrl;
        return this;
    }
    public OperationModeVersionViewModel SetPriority(int priority)
    {
        Priority = priority;
        return this;
    }

    public OperationModeVersionViewModel SetOperationModeItemReference(OperationModeItem operationModeItem)
    {
        OperationModeItemReference = operationModeItem;
        return this;
    }
}
