/*
 * Event published on its TOPIC with the executable commands produced for a request, carrying that
 * request's correlation id so subscribers can match it. A null command sequence is rejected when
 * the event is built; the sequence is kept as passed.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;
using Ixdalin.Scoop.Akka.Messages.Contract;

namespace Ixdalin.Scoop.Akka.Features.Commands.Messages.Events;

public record MappedScoopExecutableCommands : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = "MappedScoopExecutableCommands";

    private readonly IEnumerable<ScoopExecutableCommand> _commands;

    public MappedScoopExecutableCommands(Guid correlationId, IEnumerable<ScoopExecutableCommand> commands) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(commands);
        _commands = commands;
    }

    public IEnumerable<ScoopExecutableCommand> Commands => _commands;
}
