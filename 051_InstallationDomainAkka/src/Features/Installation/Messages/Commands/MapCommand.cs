/*
 * Wraps a command of any type with the correlation id of its run, and carries it as a record
 * message.
 */
using System;

namespace InstallationDomain.Akka.Features.Installation.Messages.Commands;

using InstallationDomain.Akka.Messages.Contract;

public record MapCommand<TCommand> : 
    MessageIdentifiable<Guid>
{
    private readonly TCommand command;

    public MapCommand(Guid correlationId, TCommand command) : base(correlationId)
    {
        // A null command throws ArgumentNullException here.
        ArgumentNullException.ThrowIfNull(command);
        this.command = command;
    }

    public TCommand Command => command;
}
