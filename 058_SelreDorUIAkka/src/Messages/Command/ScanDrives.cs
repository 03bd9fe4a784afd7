/*
 * Has no members, so every instance compares equal to every other.
 */
namespace SelreDor.UI.Akka.Messages.Command;

public record ScanDrives();
