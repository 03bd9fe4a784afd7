/*
 * Payload-less event record; with no members, all instances are value-equal.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record InstallationFinished();
}
