using System;
using Security = InstallationDomain.Akka.SecurityOptions;

namespace InstallationDomain.Akka.Features.Metadata.Configurations;

/// <summary>
/// Metadata options configuration parameters
/// </summary>
public class MetadataOptions
{
    /// <summary>
    /// Configuration section name these options are expected under.
    /// </summary>
    public static string Options = "Metadata";

    /// <summary>
    /// Destination folder to download metadata
    /// </summary>
    public string DestinationFolder { get; set; }

	/// <summary>
	/// Working folder to download and extract metadata
	/// </summary>
	public string WorkingFolder { get; set; }

	/// <summary>
	/// Timeout to download metadata file
	/// </summary>
	public TimeSpan DownloadTimeout { get; set; }

	/// <summary>
	/// Timeout to sync metadata file
	/// </summary>
	public TimeSpan SyncTimeout { get; set; }

    /// <summary>
    /// Info timeout
    /// </summary>
    public TimeSpan InfoTimeout { get; set; }

	/// <summary>
	/// Timeout to Validation integrity metadata file
	/// </summary>
	public TimeSpan ValidationTimeout { get; set; }

    /// <summary>
    /// Package Info Repository
    /// </summary>
    public string PackageDisplayInfoRepository { get; set; }

    /// <summary>
    /// Package Info Json File Name
    /// </summary>
    public string PackageDisplayInfoJsonFileName { get; set; }

    /// <summary>
    /// List of components and version to not ValidateHashSignValueAsync
    /// </summary>
    public ComponentVersion[] SkipHashValidations { get; set; } = Array.Empty<ComponentVersion>();
	/// <summary>
	/// SkipHashValidations above defaults to an empty array, so when it is unset no component skips
	/// hash checks and loops need no null check.
	/// </summary>
	public Security Security { get; set; }

	/// <summary>
	/// These cache paths and Security have no default and stay null when configuration omits them.
	/// </summary>
	public string ServiceCache { get; set; }
	public string RepositoryCache { get; set; }
}
