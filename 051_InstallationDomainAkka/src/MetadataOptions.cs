using System;
using System.Text;
using Microsoft.Extensions.Options;

namespace InstallationDomain.Akka;

/// <summary>
/// Bound from the "Metadata" configuration section. All four strings and both timeouts must be set.
/// </summary>
public class MetadataOptions {
    public static string Options = "Metadata";

    /// <summary>
    /// Gets or sets the package destination folder.
    /// </summary>
    /// <value>
    /// Package destination folder.
    /// </value>
    public string DestinationFolder { get; set; }

    /// <summary>
    /// Gets or sets the folder to store all temporary files.
    /// </summary>
    /// <value>
    /// Folder to store all temporary files.
    /// </value>
    public string WorkingFolder { get; set; }

    /// <summary>
    /// Gets or sets the package metadata URL.
    /// </summary>
    /// <value>
    /// Package metadata URL.
    /// </value>
    public string PackageDisplayInfoRepository { get; set; }

    /// <summary>
    /// Gets or sets the package metadata download timeout.
    /// </summary>
    /// <value>
    /// Package metadata download timeout.
    /// </value>
    public TimeSpan DownloadTimeout { get; set; }

    /// <summary>
    /// Gets or sets the package synchronization timeout.
    /// </summary>
    /// <value>
    /// Package synchronization timeout.
    /// </value>
    public TimeSpan SyncTimeout { get; set; }

    /// <summary>
    /// Gets or sets the package metadata JSON file name.
    /// </summary>
    /// <value>
    /// Package metadata JSON file name.
    /// </value>
    public string PackageDisplayInfoJsonFileName { get; set; }
}

public class ValidateMetadataOptions : IValidateOptions<MetadataOptions> {
    public ValidateOptionsResult Validate(string name, MetadataOptions options) {
        var failure = new StringBuilder();

        // Only blankness is checked. The folders are not tested for existence here, and the
        // repository value is not parsed as a URL.
        if (string.IsNullOrWhiteSpace(options.DestinationFolder)) {
            failure.AppendLine("Argument DestinationFolder is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.WorkingFolder)) {
            failure.AppendLine("Argument WorkingFolder is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.PackageDisplayInfoRepository)) {
            failure.AppendLine("Argument PackageDisplayInfoRepository is missing, empty or only whitespaces");
        }

        if (string.IsNullOrWhiteSpace(options.PackageDisplayInfoJsonFileName)) {
            failure.AppendLine("Argument PackageDisplayInfoJsonFileName is missing, empty or only whitespaces");
        }

        // An unset TimeSpan binds as zero, so this also catches a missing timeout. A negative
        // value passes.
        if (options.DownloadTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument DownloadTimeout cannot be zero.");
        }

        if (options.SyncTimeout.Equals(TimeSpan.Zero)) {
            failure.AppendLine("Argument SyncTimeout cannot be zero.");
        }

        return failure.Length > 0 ? ValidateOptionsResult.Fail($"{failure}") : ValidateOptionsResult.Success;
    }
}
