/*
 * Serializable request that asks CommandValidatorActor to validate a SelreDorCommand; the command
 * is passed through ThrowIfNull before it is stored.
 */
using Ixdalin.Foundation;
using SharedDomain.Messages.Commands;
using SharedDomain.Messages.Events;
using System;

namespace InstallationDomain.Akka.Messages.Commands
{
    [Serializable]
    public class ValidateCommand
    {
        public SelreDorCommand Command { get; }

        public ValidateCommand(SelreDorCommand command)
        {
            Command = command.ThrowIfNull(nameof(command));
        }
    }
}
