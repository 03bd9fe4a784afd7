/*
 * Holds one available version of a software package and answers two UI questions about it: whether
 * a license text exists and whether a release-notes file can be found. The release-notes path is
 * looked up on disk each time it is read, by scanning Directory for a file whose name starts with
 * ReleaseNotesFileNamePrefix, so nothing is cached between reads.
 */
namespace SelreDor.UI.ViewModels.Package;

public sealed record SoftwarePackageVersionViewModel(string AvailableVersion,
                                                     string MetadataFilePath,
                                                     string FullPath,
                                                     string License,
                                                     TimeSpan Timeout,
                                                     string Directory,
                                                     int Priority,
                                                     string RemoteUrl,
                                                     string ReleaseNotesFileNamePrefix)
{
    public string AvailableVersion { get; init; } = AvailableVersion;

    public string MetadataFilePath { get; init; } = MetadataFilePath;

    public string FullPath { get; init; } = FullPath;

    public string License { get; init; } = License;

    public TimeSpan Timeout { get; init; } = Timeout;

    public string Directory { get; init; } = Directory;

    public int Priority { get; init; } = Priority;

    public string RemoteUrl { get; init; } = RemoteUrl;

    public string ReleaseNotesFileNamePrefix { get; init; } = ReleaseNotesFileNamePrefix;

    public bool HasLicense => string.IsNullOrWhiteSpace(this.License) is false;

    public static SoftwarePackageVersionViewModel Create(string availableVersion, string metadataFilePath, string fullPath,
                                                         string license, TimeSpan timeout, string directory,
                                                         int priority, string remoteUrl, string releaseNotesFileNamePrefix) =>
        new(availableVersion, metadataFilePath, fullPath, license, timeout, directory, priority, remoteUrl, releaseNotesFileNamePrefix);

    /// <summary>
    /// Reads ReleaseNotesFilePath twice, so the directory is scanned twice. Both a null and an
    /// empty-string result from the lookup give false, and a found path must still exist at the
    /// File.Exists check.
    /// </summary>
    public bool HasReleaseNotes => string.IsNullOrWhiteSpace(this.ReleaseNotesFilePath) is false &&
                                   File.Exists(this.ReleaseNotesFilePath);

    public string? ReleaseNotesFilePath
    {
        get
        {
            try
            {
                DirectoryInfo directoryInfo = new(this.Directory);
                // The pattern "{prefix}*" matches names that start with the prefix, top level
                // only. With prefix "notes", "notes_1.2.txt" matches but a file in a subfolder
                // does not. When several files match, the first one GetFiles returns wins; null
                // comes back when none match.
                return directoryInfo.GetFiles($"{this.ReleaseNotesFileNamePrefix}*", SearchOption.TopDirectoryOnly).FirstOrDefault()?.FullName;
            }
            catch
            {
                // Any failure, such as a missing or invalid Directory, yields an empty string
                // rather than null, which HasReleaseNotes treats the same way.
                return String.Empty;
            }
        }
    }
}
