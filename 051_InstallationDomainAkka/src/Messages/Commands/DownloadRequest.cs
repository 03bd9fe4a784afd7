/*
 * Describes a download, identified by its Guid, with a target folder and a time limit.
 */
using System;

namespace InstallationDomain.Akka.Messages.Commands
{
    public class DownloadRequest
    {
        public Guid Guid { get; }

        public string RepositoryUrl { get; }

        public string InstallationFolder { get; }

        public bool IsValid { get; private set; }

        public TimeSpan Timeout { get; }

        public DownloadRequest(Guid guid, string repositoryUrl, string installationFolder, TimeSpan timeout)
        {
            Guid = guid;
            RepositoryUrl = repositoryUrl;
            InstallationFolder = installationFolder;
            // Computed once here. Example: Guid.Empty or a blank URL gives false. The folder and
            // timeout are not checked.
            IsValid = guid != Guid.Empty && !string.IsNullOrWhiteSpace(RepositoryUrl);
            Timeout = timeout;
        }


        /// <summary>
        /// Equality and hash use only Guid, so two requests with the same Guid match even if their
        /// URLs differ.
        /// </summary>
        public bool Equals(DownloadRequest? other) => other != null && Guid == other.Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }
}
