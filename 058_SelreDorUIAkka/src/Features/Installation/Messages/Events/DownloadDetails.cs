namespace SelreDor.UI.Akka.Features.Installation.Messages.Events
{
    /// <summary>
    /// Contains the download details of a software package download.
    /// </summary>
    /// <param name="SubComponentSize">Total size of the subcomponent which is currently in download progress.</param>
    /// <param name="SubComponentProgress">Current size of the subcomponent which is currently in download progress. This value represents only the subcomponent.</param>
    /// <param name="GlobalProgress">Current size of the download progress the details where emitted. This value represents the accumulated size of all packages downloaded (even if the subcomponent is not finished yet).</param>
    public sealed record DownloadDetails(int SubComponentSize, int SubComponentProgress, int GlobalProgress);
}
