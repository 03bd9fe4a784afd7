/*
 * Defines an immutable command that pairs a requester id, a command kind and a target component,
 * with equality by value. The generic class does the work; the closed subclass fixes the types to
 * Guid, ConfigurationCommandType and CameraInfo.
 */
using System.Diagnostics.CodeAnalysis;
using Ixdalin.Foundation;

namespace ConfigurationProvider.Akka.Messages.Commands
{
    public sealed class ConfigurationCommand(Guid requesterId, ConfigurationCommandType command, CameraInfo component) :
        ConfigurationCommand<Guid, ConfigurationCommandType, CameraInfo>(requesterId, command, component)
    {
    }

    [Serializable]
    public class ConfigurationCommand<TId, TCommand, TComponent> : IEquatable<ConfigurationCommand<TId, TCommand, TComponent>>
    {
        public ConfigurationCommand(TId requesterId, TCommand command, TComponent component)
        {
            // The requester id and the command go through ThrowIfNull, while the component is
            // stored as given.
            RequesterId = requesterId.ThrowIfNull(nameof(requesterId));
            Command = command.ThrowIfNull(nameof(command));
            Component = component;
        }

        public TId RequesterId { get; }
        public TCommand Command { get; }
        public TComponent Component { get; }

        public override bool Equals(object? obj) => Equals(obj as ConfigurationCommand<TId, TCommand, TComponent>);

        /// <summary>
        /// A null other yields false; otherwise requester, command and component must all match,
        /// checked in that order.
        /// </summary>
        public bool Equals([AllowNull] ConfigurationCommand<TId, TCommand, TComponent> other)
        {
            if (other is not null)
            {
                if (RequesterId!.Equals(other.RequesterId))
                    if (Command!.Equals(other.Command))
                        return Component!.Equals(other.Component);
            }

            return false;
        }

        /// <summary>
        /// The hash is built from the same three members that Equals compares, so equal commands
        /// hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(RequesterId, Command, Component);

        public override string ToString() => $"Requester Id: {RequesterId}, Command: {Command}, Component: {Component}";
    }
}
