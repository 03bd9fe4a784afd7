/*
 * An event that reports the outcome of processing a command for a requester, holding in a Result
 * either a CommandInfo (component name and command type) or an exception. The extra constructors
 * wrap their input with Result.Ok or Result.Error.
 */
using Ixdalin.Foundation;
using SharedDomain.Messages.Commands;

namespace SharedDomain.Messages.Events
{
    public record SelreDorCommandProcessed(
        Guid RequesterId,
        Result<CommandInfo, Exception> Info)
    {
        public SelreDorCommandProcessed(Guid requesterId, CommandInfo commandInfo)
            : this(requesterId, Result.Ok<CommandInfo>(commandInfo))
        { }

        public SelreDorCommandProcessed(Guid requesterId, string componentName, CommandType commandType)
            : this(requesterId, Result.Ok<CommandInfo>(new(componentName, commandType)))
        { }

        public SelreDorCommandProcessed(Guid requesterId, Exception exception)
            : this(requesterId, Result.Error<CommandInfo>(exception))
        { }
    }

    public record CommandInfo(string ComponentName, CommandType CommandType);
}
