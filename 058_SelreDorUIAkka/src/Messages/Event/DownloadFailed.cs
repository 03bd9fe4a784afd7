/*
 * Event naming the component whose download failed.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record DownloadFailed(string ComponentName);
}
