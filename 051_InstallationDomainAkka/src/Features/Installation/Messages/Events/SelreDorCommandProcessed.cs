using System;
using Ixdalin.Foundation;

namespace InstallationDomain.Akka.Features.Installation.Messages.Events;

using InstallationDomain.Akka.Messages.Contract;
using InstallationDomain.Akka.Messages.Events.Contract;

/// <summary>
/// Represents the processing result for an <see cref="SelreDorCommand"/>.
/// </summary>
/// <param name="correlationId">The <see cref="CorrelationId"/> which identifies the validation run.</param>
/// <param name="outcome">The wrapped processing result.</param>
/// <remarks>Is emitted from the selredor command executor.</remarks>
public record SelreDorCommandProcessed : 
    MappedEventResult<Guid, CommandInfo, Exception>
{
    /// <summary>
    /// Accepts either outcome already wrapped. The two overloads below build it from a bare success
    /// or a bare failure.
    /// </summary>
    public SelreDorCommandProcessed(Guid correlationId, Result<CommandInfo, Exception> outcome) : base(correlationId, outcome)
    {
    }

    public SelreDorCommandProcessed(Guid correlationId, CommandInfo info): this(correlationId, Result.Ok(info))
    {
    }
    
    /// <summary>
    /// A failure keeps the CommandInfo type parameter so that both outcomes share one Result type.
    /// </summary>
    public SelreDorCommandProcessed(Guid correlationId, Exception ex): this(correlationId, Result.Error<CommandInfo>(ex))
    {
    }
}
