/*
 * Names a component and the type of command run on it.
 */
namespace InstallationDomain.Akka.Features.Installation.Messages.Events;


public record CommandInfo(string ComponentName, SelreDorCommandType CommandType);
