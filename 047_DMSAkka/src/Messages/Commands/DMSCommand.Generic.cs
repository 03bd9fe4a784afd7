/*
 * An immutable command message that pairs a requester id with a command value. Both values pass
 * through ThrowIfNull before they are stored. Equality and the hash code use exactly these two
 * values and nothing else, so the two stay consistent.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Ixdalin.Foundation;

namespace DMS.Akka.Messages.Commands;

[Serializable]
public class DMSCommand<TId, TCommand> : IEquatable<DMSCommand<TId, TCommand>>
{
    public DMSCommand(TId requesterId, TCommand command) =>
        (RequesterId, Command) = (requesterId.ThrowIfNull(nameof(requesterId)),
            command.ThrowIfNull(nameof(command)));

    public TId RequesterId { get; }
    public TCommand Command { get; }

    public override bool Equals(object obj) => Equals(obj as DMSCommand<TId, TCommand>);

    public bool Equals([AllowNull] DMSCommand<TId, TCommand> other) =>
        other != null && RequesterId.Equals(other.RequesterId) && Command.Equals(other.Command);

    public override int GetHashCode() => HashCode.Combine(RequesterId, Command);

    public override string ToString() => $"Requester Id: {RequesterId}, Command: {Command}";
}
