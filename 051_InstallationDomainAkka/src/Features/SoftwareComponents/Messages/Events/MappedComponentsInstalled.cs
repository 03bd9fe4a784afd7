using System;
using System.Collections.Generic;
using Ixdalin.Foundation;
using InstallationDomain.Akka.Features.SoftwareComponents.DTO;
using InstallationDomain.Akka.Messages.Events.Contract;

namespace InstallationDomain.Akka.Features.SoftwareComponents.Messages.Events;

/// <summary>
/// Represents an event that is emitted when components are installed and mapped.
/// </summary>
public record MappedComponentsInstalled : MappedEventResult<Guid, IReadOnlyDictionary<string, ComponentDetails>, Exception>
{
    /// <summary>
    /// Topic of the event.
    /// </summary>
    public static readonly string TOPIC = nameof(MappedComponentsInstalled);


    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id</param>
    /// <param name="outcome">Outcome of the event</param>
    public MappedComponentsInstalled(Guid correlationId, Result<IReadOnlyDictionary<string, ComponentDetails>, Exception> outcome) : base(correlationId, outcome)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id.</param>
    /// <param name="components">Mapped components.</param>
    public MappedComponentsInstalled(Guid correlationId, IReadOnlyDictionary<string, ComponentDetails> components) : this(correlationId, Result.Ok(components))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MappedComponentsInstalled"/> class.
    /// </summary>
    /// <param name="correlationId">Correlation Id.</param>
    /// <param name="ex">Exception.</param>
    public MappedComponentsInstalled(Guid correlationId, Exception ex) : this(correlationId, Result.Error<IReadOnlyDictionary<string, ComponentDetails>>(ex))
    {
    }
}
