/*
 * Carries no data; the message type alone requests cancelling a download.
 */
namespace InstallationDomain.Akka.Messages.Commands
{
    public class CancelDownload
    {
    }
}
