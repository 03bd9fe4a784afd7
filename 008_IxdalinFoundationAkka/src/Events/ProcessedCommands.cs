/*
 * Serializable batch of processed command events held in a read-only list; the two-parameter form
 * fixes the Id to Guid and the event type to ProcessedCommandEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Events
{
    [Serializable]
    public class ProcessedCommands<TOk, TError>
        : ProcessedCommands<Guid, TOk, TError, ProcessedCommandEvent<TOk, TError>>
    {
        public ProcessedCommands(IEnumerable<ProcessedCommandEvent<TOk, TError>> commandEvents) 
            : base(commandEvents)
        {
            
        }
    }

    [Serializable]
    public class ProcessedCommands<TId, TOk, TError, TCommand>
        : IEquatable<ProcessedCommands<TId, TOk, TError, TCommand>>
        where TCommand : ProcessedCommandEvent<TId, TOk, TError>
    {
        /// <summary>
        /// ToList copies the input, so the stored list does not change if the source does.
        /// </summary>
        public ProcessedCommands(IEnumerable<TCommand> commandEvents)
            => CommandEvents = new ReadOnlyList<TCommand>(commandEvents.ToList());

        public ReadOnlyList<TCommand> CommandEvents { get; }

        public override bool Equals(object? obj) => Equals(obj as ProcessedCommands<TId, TOk, TError, TCommand>);

        public bool Equals(
            [System.Diagnostics.CodeAnalysis.AllowNull] ProcessedCommands<TId, TOk, TError, TCommand> other)
        {
            // The lists are compared through IsEqualTo, and each event itself compares by Id only.
            return other is not null && CommandEvents.IsEqualTo(other.CommandEvents);
        }

        public override int GetHashCode()
        {
            // The hash comes from the whole list through FromObjects.
            return HashCode.FromObjects(CommandEvents);
        }
    }
}
