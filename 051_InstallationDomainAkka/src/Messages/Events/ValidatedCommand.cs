/*
 * Holds the outcome of command validation as a Result, either a ValidCommand or an InvalidCommand,
 * chosen by the constructor used.
 */
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Messages.Events
{
    public class ValidatedCommand
    {
        public ValidatedCommand(ValidCommand result)
        {
            Info = Result.Ok<ValidCommand, InvalidCommand>(result);
        }

        public ValidatedCommand(InvalidCommand error)
        {
            Info = Result.Error<ValidCommand, InvalidCommand>(error);
        }
        public Result<ValidCommand, InvalidCommand> Info { get; }
    }
}
