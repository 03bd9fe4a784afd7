/*
 * Pub-sub request asking the mapper actor to expand ScoopCommand entries into executable commands,
 * tagged with a correlation id held by the base record. The sequence is stored as given, not
 * copied or enumerated, and must not be null.
 */
using System;
using System.Collections.Generic;
using Ixdalin.Scoop.Akka.Features.Commands.DTO;
using Ixdalin.Scoop.Akka.Messages.Contract;

namespace Ixdalin.Scoop.Akka.Features.Commands.Messages.Commands;

public record MapScoopExecutableCommands : MessageIdentifiable<Guid>
{
    public static readonly string TOPIC = "MapScoopExecutableCommands";

    private readonly IEnumerable<ScoopCommand> _commands;

    public MapScoopExecutableCommands(Guid correlationId, IEnumerable<ScoopCommand> commands) : base(correlationId)
    {
        ArgumentNullException.ThrowIfNull(commands);
        _commands = commands;
    }

    public IEnumerable<ScoopCommand> Commands => _commands;
}
