/*
 * Asks for one named file to be downloaded from a repository address, both fixed at construction.
 */
namespace InstallationDomain.Akka.Messages.Commands
{
    public class DownloadFile
    {
        public DownloadFile(Uri repositoryUrl, string filename)
        {
            RepositoryUrl = repositoryUrl;
            Filename = filename;
        }
        public Uri RepositoryUrl { get; }
        public string Filename { get; }
    }
}
