/*
 * Serializable message holding an ordered snapshot of messages; the untyped Sequence fixes T to
 * object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Ixdalin.Foundation.Collections.Generic;

namespace Ixdalin.Foundation.Akka.Commands
{
    [Serializable]
    public class Sequence
        : Sequence<object>
    {
        public Sequence(IEnumerable<object> messages)
            : base(messages)
        {

        }
    }

    [Serializable]
    public class Sequence<T>
        : IEquatable<Sequence<T>>
    {
        private readonly T[] _messages;

        /// <summary>
        /// ToArray copies the input, so later changes to the source enumerable don't reach the
        /// sequence.
        /// </summary>
        public Sequence(IEnumerable<T> messages)
            => _messages = messages.ToArray();

        public override bool Equals(object? obj) => Equals(obj as Sequence<T>);

        public bool Equals([AllowNull] Sequence<T> other)
        {
            // Equal when Difference of this sequence's messages against the other's yields
            // nothing.
            return other is not null && !this.Messages.Difference(other.Messages).Any();
        }

        public override int GetHashCode()
        {
            return HashCode.FromObjects(Messages);
        }

        public IEnumerable<T> Messages => _messages;

        public override string ToString()
        {
            // Each message is rendered with its ToString and joined by commas.
            return "Messages: " + string.Join(", ", Messages);
        }
    }
}
