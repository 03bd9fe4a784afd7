/*
 * Reports a rejected command with its reason code.
 */
namespace InstallationDomain.Akka.Messages.Events
{
    public class InvalidCommand
    {
        public InvalidCommand(InvalidCommandCode errorCode)
        {
            ErrorCode = errorCode;
        }
        public InvalidCommandCode ErrorCode { get; }
    }
}
