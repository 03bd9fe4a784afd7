/*
 * Marks a command as passing validation; a null command is rejected.
 */
using Ixdalin.Foundation;
using SharedDomain.Messages.Commands;

namespace InstallationDomain.Akka.Messages.Events
{
    public class ValidCommand
    {
        public SelreDorCommand Command { get; }
        public ValidCommand(SelreDorCommand command)
        {
            Command = command.ThrowIfNull(nameof(command));
        }
    }
}
