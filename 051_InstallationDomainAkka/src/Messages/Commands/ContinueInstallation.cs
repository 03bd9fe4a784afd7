/*
 * Pairs a main command with the further commands that installation continues with.
 */
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Messages.Commands
{
    public record ContinueInstallation(SelreDorCommand MainCommand, IEnumerable<SelreDorCommand> Commands);
}
