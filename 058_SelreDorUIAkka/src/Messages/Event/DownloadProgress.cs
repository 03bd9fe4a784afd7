/*
 * Event carrying download progress as two counts, a total and the number downloaded, stored
 * exactly as given.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record DownloadProgress
    {
        public DownloadProgress(int total, int downloaded)
        {
            Total = total;
            Downloaded = downloaded;
        }

        public int Total { get; }

        public int Downloaded { get; }
    }
}
