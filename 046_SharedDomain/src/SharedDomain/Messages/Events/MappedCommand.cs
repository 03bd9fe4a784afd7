/*
 * Response messages that report a mapped command; each carries its own id, the id of the request
 * it answers, the command and its command type. The Guid variant creates a fresh id for each
 * instance with Guid.NewGuid and passes requestId through ThrowIfEmpty.
 */
using Ixdalin.Foundation;
using Ixdalin.Foundation.Messaging;
using SharedDomain.Messages.Commands;

namespace SharedDomain.Messages.Events
{
    public class MappedCommand<TCommand> : MappedCommand<Guid, Guid, TCommand, CommandType>
    {
        public MappedCommand(Guid requestId, TCommand command, CommandType commandType)
            : base(Guid.NewGuid(), requestId, command, commandType)
        { requestId.ThrowIfEmpty(nameof(requestId)); }
    }

    public class MappedCommand<TId, TRequestId, TCommand, TCommandType> : RequestResponse<TId, TRequestId>
    {
        public MappedCommand(TId id, TRequestId requestId, TCommand command, TCommandType commandType)
            : base(id, requestId)
        {
            Command = command.ThrowIfNull(nameof(command));
            CommandType = commandType.ThrowIfNull(nameof(commandType));
        }

        public TCommand Command { get; }
        public TCommandType CommandType { get; }
    }
}
