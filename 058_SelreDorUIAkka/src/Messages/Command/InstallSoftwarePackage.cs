/*
 * Describes a package install by name, component, version, metadata file path, full path and
 * timeout.
 */
namespace SelreDor.UI.Akka.Messages.Command;

using System;

public record InstallSoftwarePackage()
{
    /// <summary>
    /// Without a name argument, PackageName becomes string.Empty rather than null.
    /// </summary>
    public InstallSoftwarePackage(string softwareVersion,string metadataFilePath, string componentName, TimeSpan timeout, string fullPath)
        : this(string.Empty, softwareVersion, metadataFilePath, componentName, timeout, fullPath)
    {
    }

    public InstallSoftwarePackage(
        string name, 
        string softwareVersion, 
        string metadataFilePath, 
        string componentName, 
        TimeSpan timeout, 
        string fullPath)
        : this()
    {
        PackageName = name;
        SoftwareVersion = softwareVersion;
        MetadataFilePath = metadataFilePath;
        ComponentName = componentName;
        Timeout = timeout;
        FullPath = fullPath;
    }

    /// <summary>
    /// Null when built through the parameterless constructor, which sets no property.
    /// </summary>
    public string? PackageName { get; set; }

    public string? ComponentName { get; set; }

    public string? SoftwareVersion { get; set; }

    public string? MetadataFilePath { get; set; }

    /// <summary>
    /// Timeout can be changed only from within the same assembly, while the other properties are
    /// publicly settable.
    /// </summary>
    public TimeSpan Timeout { get; internal set; }

    public string? FullPath { get; set; }
}
