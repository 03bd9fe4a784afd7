using System;

namespace SelreDor.UI.Akka.DTO;

/// <summary>
/// Represents the operation mode description.
/// </summary>
/// <param name="Name">Name of the operation mode.</param>
/// <param name="DisplayName">Name used for Display on LCD</param>
/// <param name="Version">Version of the package.</param>
/// <param name="Timeout">The global timeout span to optain the validation and install.</param>
/// <param name="DisplayTimeout">The timeout span needed for a single operation. TImout * AH</param>
/// <param name="MetadataFileName">File name of the IOT metadata file.</param>
/// <param name="FullPath">Full path for the basefolder (example: G:\OperationMode\SMC)</param>
/// <param name="License">Valid license file name.</param>
/// <param name="Packages">List of the packages.</param>
public record OperationModeItem(string Name, string DisplayName, string Version, TimeSpan Timeout, TimeSpan DisplayTimeout, 
    string MetadataFileName,
    string FullPath, string License, string[] Packages)
{
}
