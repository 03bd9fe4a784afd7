/*
 * Empty event record with no payload; any two instances compare equal.
 */
namespace SelreDor.UI.Akka.Messages.Event
{
    public record DrivesScanned(); 
}
