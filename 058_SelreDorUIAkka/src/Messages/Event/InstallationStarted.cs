/*
 * Empty event record carrying no data; instances compare equal by value.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record InstallationStarted();
}
