using System;

namespace InstallationDomain.Akka.Messages.Queries;

/// <summary>
///     File representation of a downloaded module.
/// </summary>
public class IsValidDownload
{
    /// <summary>
    ///     Initialize a new instance of <see cref="IsValidDownload"/>.
    /// </summary>
    /// <param name="guid">UUID of the download. Same as <see cref="Ixdalin.Updater.Akka.Messages.Commands.DownloadFileAsString"/>.Guid in Updater</param>
    /// <param name="repositoryUrl">Original URL the file was downloaded from.</param>
    /// <param name="installationFolder">Installation folder to for downloaded file.</param>
    /// <param name="isValid">false=download against module-data will fail.</param>
    public IsValidDownload(Guid guid, string repositoryUrl, string installationFolder, bool isValid)
    {
        // As a class rather than a record, instances compare by reference. IsValid has a private
        // setter, but nothing here changes it after construction.
        IsValid = isValid;
        Guid = guid;
        // The installationFolder argument is exposed as DownloadFolder.
        DownloadFolder = installationFolder;
        // Kept exactly as passed. No argument is checked for null or empty.
        RepositoryUrl = repositoryUrl;
    }

    /// <summary>
    /// Gets whether the download is valid.
    /// </summary>
    public bool IsValid { get; private set; }

    /// <summary>
    ///     Reference Guid for the download, should be used when receiving
    ///     <see cref="InstallationDomain.Akka.Messages.Events.DownloadProgressed" /> or
    ///     <see cref="InstallationDomain.Akka.Messages.Events.DownloadCompleted" />.
    /// </summary>
    public Guid Guid { get; }

    /// <summary>
    ///     Folder path to save the downloaded file.
    /// </summary>
    public string DownloadFolder { get; }

    
    /// <summary>
    ///  The repository URL given into constructor.
    /// </summary>
   public string RepositoryUrl { get; }
}
