/*
 * Event message that pairs a command of any type with the correlation id of its run.
 */
using System;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

using InstallationDomain.Akka.Messages.Contract;

public record MappedCommand<TCommand> : 
    MessageIdentifiable<Guid>
{
    private readonly TCommand command;

    public MappedCommand(Guid correlationId, TCommand command) : base(correlationId)
    {
        // A null command throws here, so Command is never null.
        ArgumentNullException.ThrowIfNull(command);
        this.command = command;
    }

    public TCommand Command => command;
}
