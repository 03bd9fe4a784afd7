/*
 * Generic command messages: a record that pairs a command value with its arguments, a record
 * variant that adds a target component, and class-based map requests identified by an id. The
 * record types get their equality from the compiler-generated record members, while MapCommand
 * defines its own equality over id, command and command type.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Foundation;

namespace SharedDomain.Messages.Commands
{
    public abstract record Command<TCommand, TArgs>(TArgs Arguments)
    {
        protected Command(TCommand command, TArgs arguments)
            : this(arguments)
        { Value = command.ThrowIfNull(nameof(command)); }

        /// <summary>
        /// Hashing uses only Value. Records that are equal by their generated Equals share Value,
        /// so commands that differ only in Arguments get the same hash but still compare unequal.
        /// </summary>
        public override int GetHashCode()
            => Value.GetHashCode();

        public TCommand Value { get; }
    }

    public record ComponentCommand<TCommand, TArgs, TComponent>
        : Command<TCommand, TArgs>, IEquatable<ComponentCommand<TCommand, TArgs, TComponent>>
    {
        public ComponentCommand(TCommand command, TArgs arguments, TComponent component)
            : base(command, arguments)
            => Component = component.ThrowIfNull(nameof(component));

        public TComponent Component { get; }
    }

    public class MapCommand<TCommand> : MapCommand<Guid, TCommand, CommandType>
    {
        public MapCommand(TCommand command, CommandType commandType)
            : base(Guid.NewGuid(), command, commandType)
        { }

        /// <summary>
        /// The base constructor runs first, so the id is passed through ThrowIfEmpty only after it
        /// is stored.
        /// </summary>
        public MapCommand(Guid id, TCommand command, CommandType commandType)
            : base(id, command, commandType)
            => id.ThrowIfEmpty(nameof(id));
    }

    public class MapCommand<TId, TCommand, TCommandType>
        : Ixdalin.Foundation.Domain.Messages.Request<TId>, IEquatable<MapCommand<TId, TCommand, TCommandType>>
    {
        public MapCommand(TId id, TCommand command, TCommandType commandType)
            : base(id)
        {
            Command = command.ThrowIfNull(nameof(command));
            CommandType = commandType.ThrowIfNull(nameof(commandType));
        }

        public TCommand Command { get; }
        public TCommandType CommandType { get; }

        /// <summary>
        /// A null or differently typed object casts to null, so the typed Equals returns false.
        /// </summary>
        public override bool Equals(object obj)
            => Equals(obj as MapCommand<TId, TCommand, TCommandType>);

        public bool Equals([AllowNull] MapCommand<TId, TCommand, TCommandType> other)
            => other is not null
                && Id.Equals(other.Id)
                && Command.Equals(other.Command)
                && CommandType.Equals(other.CommandType);

        public override int GetHashCode()
            => HashCode.Combine(Id, Command, CommandType);
    }
}
