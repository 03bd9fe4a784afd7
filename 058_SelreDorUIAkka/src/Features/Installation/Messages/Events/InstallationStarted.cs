

/*
 * Event record with no data; record equality makes every instance equal to every other.
 */
namespace SelreDor.UI.Akka.Features.Installation.Messages.Events;

public record InstallationStarted();
